/*
 * Shows a duel leaderboard dialog with five pages (bronze, silver, gold, world, friend). Each page
 * has its own entry list, tab object, screen object, content root and pool of rank cells, all
 * indexed by ERankingPageType. On enable it clears the entry lists and shows a loading overlay
 * while it waits for RankManager to report READY_TO_SHOW. It then copies a first batch of each
 * ladder into the page lists, builds cells for the current page, fills the player's own cell and
 * requests a portrait and name for each entry. Tab clicks switch the visible page, and a drag that
 * ends at the bottom fetches more world entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dobble.Net;

public class UIDialogDuelRanking : MonoBehaviour
{
    public enum ERankingPageType
    {
        Bronze = 0,
        Silver = 1,
        Gold = 2,
        World = 3,
        Friend = 4,
        PageCount = 5,
    }

    private const string DIALOG_DUEL_REWARDINFO = "UIDialogDuelRewardInfo";
    [SerializeField]
    Button _btnClose;
    [SerializeField]
    UIControlDuelRankCell _ownrankCell;
    [Space(10)]
    [SerializeField]
    List<GameObject> _contentRootList;   // 每个页面右边
    [SerializeField]
    private Button _btnRewardInfo;

    [Header("Tab Pages")]
    [SerializeField]
    public List<GameObject> tabs = new List<GameObject>();
    [SerializeField]
    public List<GameObject> tabScreenList = new List<GameObject>(); // 每个标签页对应的页面 : 铜，银，金，世界，朋友
    /// <summary>
    /// The world page is the one shown first; RefreshOwnInfo uses this value to choose its ladder,
    /// and the scroll check uses it to choose its content root.
    /// </summary>
    ERankingPageType currPageLoad = ERankingPageType.World;

    /// <summary>
    /// One pooled cell list per page, where the index is (int)ERankingPageType. The cells stay
    /// children of the page's content root even after they leave the pool.
    /// </summary>
    List<List <UIControlDuelRankCell>> _uiAllrankList = new List<List<UIControlDuelRankCell>>();
    List<UserLadderInfo> _currbronzeRankList      = new List<UserLadderInfo>();    //当前铜排行榜的列表
    List<UserLadderInfo> _currsilverRankList      = new List<UserLadderInfo>();    //当前银排行榜的列表
    List<UserLadderInfo> _currgoldRankList        = new List<UserLadderInfo>();    //当前金排行榜的列表
    List<UserLadderInfo> _currWorldRankList       = new List<UserLadderInfo>();    //当前世界排行榜的列表
    List<UserLadderInfo> _currFriendRankList      = new List<UserLadderInfo>();    //当前朋友排行榜的列表
    /// <summary>
    /// The temp lists hold the batch most recently appended by AddRankDataByNum. For the world
    /// page, _tempWorldRankList is assigned RankManager's gold list object itself.
    /// </summary>
    List<UserLadderInfo> _tempLoadbronzeList      = new List<UserLadderInfo>();    //加载前的铜排行榜列表
    List<UserLadderInfo> _tempLoadsilverList      = new List<UserLadderInfo>();    //加载前的银排行榜列表
    List<UserLadderInfo> _tempLoadgoldList        = new List<UserLadderInfo>();    //加载前的金排行榜列表
    List<UserLadderInfo> _tempWorldRankList       = new List<UserLadderInfo>();    //当前世界排行榜的列表
    List<UserLadderInfo> _tempLoadFriendList      = new List<UserLadderInfo>();    //加载前的朋友排行榜列表

    /// <summary>
    /// The entry lists are emptied each time the dialog is enabled so they are copied again from
    /// RankManager. The cell pools persist, and RefreshRankList resizes them later.
    /// </summary>
    void OnEnable()
    {
        ClearAll();
        StartCoroutine(InitProcess());
    }

    void Start()
    {
        // Creates one empty pool per page. RefreshRankList and CreateRankCell index into
        // _uiAllrankList, so these lists must exist before any refresh runs.
        for (int i = 0; i < (int)ERankingPageType.PageCount; ++i)
        {
            List<UIControlDuelRankCell> list = new List<UIControlDuelRankCell>();
            _uiAllrankList.Add(list);
        }
        foreach (GameObject go in tabs)
        {
            InputListener.Get(go.gameObject).onPointerClick += OnClickTab;
        }

        // SwitchTab indexes tabs and tabScreenList for all five pages, so both lists need at least
        // five entries.
        SwitchTab(currPageLoad);
        _btnClose.onClick.AddListener(OnBtnCloseClicked);
        _btnRewardInfo.onClick.AddListener(OnClickRewardInfo);
    }

    void Update()
    {
    }

    /// <summary>
    /// 开始加载数据
    /// <summary>
    IEnumerator InitProcess()
    {
        // The overlay stays up while RankManager.InitData runs on its own coroutine. This loop
        // polls once per frame until the state becomes READY_TO_SHOW.
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_RANKDATA"));
        StartCoroutine(MonoSingleton<RankManager>.instance.InitData());
        while (MonoSingleton<RankManager>.instance.dataState != EDataState.READY_TO_SHOW)
        {
            yield return null;
        }
        // Each ladder page receives up to RankManager.INITNUM entries. The world page ignores the
        // count and takes the whole gold list.
        AddRankDataByNum(ERankingPageType.Bronze,RankManager.INITNUM);
        AddRankDataByNum(ERankingPageType.Silver,RankManager.INITNUM);
        AddRankDataByNum(ERankingPageType.Gold,RankManager.INITNUM);
        AddRankDataByNum(ERankingPageType.World,RankManager.INITNUM);
        AddRankDataByNum(ERankingPageType.Friend,RankManager.INITNUM);
        
        // The world list is rendered into the current page's cells. Only that page's pool is built
        // here.
        RefreshRankList(_currWorldRankList, currPageLoad);
        RefreshOwnInfo();

        // The detail requests are only started here, so the loading overlay hides without waiting
        // for them.
        StartCoroutine (StartLoadDetailInfo (_currWorldRankList,currPageLoad));

        MonoSingleton<LoadingManager>.instance.HideLoading();
        yield return 0;

    }
    /// <summary>
    /// Issues one simplified-player-info request per entry within the same frame, then ends. Each
    /// callback looks up the cell in the page's pool by user id and sets its icon and name. A reply
    /// whose user no longer has a cell gives index -1 and is ignored.
    /// </summary>
    IEnumerator StartLoadDetailInfo(List<UserLadderInfo> infoList, ERankingPageType type)
    {
        foreach (var item in infoList)
        {
             MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(info => {
                var index = _uiAllrankList[((int)type)].FindIndex(s => s.info.userId == info.id);
                if(index != -1)
                {
                    _uiAllrankList[((int)type)][index].SetIconAndName(info);
                }
             }, item.userId);
        }
        yield break;
    }

    /// <summary>
    /// 获取用户个人信息
    /// </summary>
    void RefreshOwnInfo()
    {
        // Searches for the current account in the ladder that matches the page. The world page
        // also searches the gold ladder. The friend page leaves ownInfo null, which sends it to
        // the server request.
        UserLadderInfo ownInfo = null;
       switch (currPageLoad)
        {
            case ERankingPageType.Bronze:
                ownInfo = MonoSingleton<RankManager>.instance.bronzeLadderInfo.Find(s=>s.userId == UserProfile.current.account.id);
                break;
            case ERankingPageType.Silver:
                ownInfo = MonoSingleton<RankManager>.instance.silverLadderInfo.Find(s=>s.userId == UserProfile.current.account.id);
                break;
            case ERankingPageType.Gold:
                ownInfo = MonoSingleton<RankManager>.instance.goldLadderInfo.Find(s=>s.userId == UserProfile.current.account.id);
                break;
            case ERankingPageType.World:
                ownInfo = MonoSingleton<RankManager>.instance.goldLadderInfo.Find(s=>s.userId == UserProfile.current.account.id);
                break;
            case ERankingPageType.Friend:
              
                break;
            case ERankingPageType.PageCount:
                break;
            default:
                break;
        }

        if(ownInfo != null)
        {
            _ownrankCell.info = ownInfo;
            // A ladder hit uses the profile's local nickname and icon rather than data from the
            // ladder entry.
            _ownrankCell.SetIconAndName(UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);
        }
        else
        {
            StartCoroutine(StartRefreOwnInfo());
        }
        // The own-cell background is set at once, before any server request started above has
        // finished.
        _ownrankCell.SetOwnCellBG();
    }

    /// <summary>
    /// 请求拿到玩家个人信息
    /// </summary>
    IEnumerator StartRefreOwnInfo()
    {
        // Requests the player's own rank from the server. On error it only logs and returns, so
        // the own cell keeps whatever it already showed.
        IGetCharacterRankAPI api = NetAPI.GetAPI<IGetCharacterRankAPI>();

        GetCharacterRankParameter param = new GetCharacterRankParameter();
        AsyncResult<GetCharacterRankParameter, GetCharacterRankResult, NetError> result = api.Execute(param);
        yield return StartCoroutine(result);

        if (result.hasError)
        {
            Debug.Log(string.Format("<color=red>get character Rank failed!</color>"));
            yield break;
        }
        Debug.Log(string.Format("<color=green>get character Rank success!</color>"));
        UserLadderInfo info = result.result.info;
        // A duel point of 0 or less clears the cell's info, which OnClickRewardInfo then treats as
        // score -1. Otherwise the server's duel point is replaced by the profile's local value.
        if (info.duelPoint <= 0)
        {
            _ownrankCell.info = null;
        }
        else
        {
            info.duelPoint = UserProfile.current.gameInfo.duelpoint;
            _ownrankCell.info = info;
        }
        _ownrankCell.SetIconAndName(UserProfile.current.userInfo.nickname, UserProfile.current.userInfo.iconId);


    }

    /// <summary>
    /// 切换标签页
    /// </summary>
    void SwitchTab(ERankingPageType type)
    {
        // Walks every page. The selected tab image gets alpha 1 and the others alpha 0, and only
        // the selected screen stays active.
        for (ERankingPageType i = ERankingPageType.Bronze; i < ERankingPageType.PageCount; ++i)
        {
            if (i == type)
            {
                tabs[(int)i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                tabScreenList[(int)i].gameObject.SetActive(true);
            }
            else
            {
                tabs[(int)i].gameObject.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                tabScreenList[(int)i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 添加铜银金游戏积分排行榜
    /// </summary>
    void AddRankDataByNum(ERankingPageType type,int num)
    {
        // Appends the next slice of a ladder to the page list, with count = min(num, remaining).
        // For example, with a ladder of 23, 20 entries already shown and num 10, 3 remain, so
        // GetRange(20, 3) appends entries 20 to 22. When nothing remains, the list is unchanged.
        int count = 0;
        switch (type)
        {
            case ERankingPageType.Bronze:
                if (MonoSingleton<RankManager>.instance.bronzeLadderInfo.Count > _currbronzeRankList.Count ) 
                {
                     count = ( (MonoSingleton<RankManager>.instance.bronzeLadderInfo.Count - _currbronzeRankList.Count) >= num) ?num:(MonoSingleton<RankManager>.instance.bronzeLadderInfo.Count - _currbronzeRankList.Count);
                    _tempLoadbronzeList = MonoSingleton<RankManager>.instance.bronzeLadderInfo.GetRange (_currbronzeRankList.Count, count);
                    _currbronzeRankList.AddRange (_tempLoadbronzeList);
                }
                break;
            case ERankingPageType.Silver:
                 if (MonoSingleton<RankManager>.instance.silverLadderInfo.Count > _currsilverRankList.Count )
                {
                     count = ((MonoSingleton<RankManager>.instance.silverLadderInfo.Count - _currsilverRankList.Count)>= num)?num:(MonoSingleton<RankManager>.instance.silverLadderInfo.Count - _currsilverRankList.Count);
                    _tempLoadsilverList = MonoSingleton<RankManager>.instance.silverLadderInfo.GetRange (_currsilverRankList.Count, count);
                    _currsilverRankList.AddRange (_tempLoadsilverList);
                }
                break;
            case ERankingPageType.Gold:
                if (MonoSingleton<RankManager>.instance.goldLadderInfo.Count > _currgoldRankList.Count )
                {
                     count = ( (MonoSingleton<RankManager>.instance.goldLadderInfo.Count - _currgoldRankList.Count)>= num)?num:(MonoSingleton<RankManager>.instance.goldLadderInfo.Count - _currgoldRankList.Count);
                    _tempLoadgoldList = MonoSingleton<RankManager>.instance.goldLadderInfo.GetRange (_currgoldRankList.Count, count);
                    _currgoldRankList.AddRange (_tempLoadgoldList);
                }
                break;
            case ERankingPageType.World:
                // The world case ignores num and the current length. It appends every entry the
                // gold ladder holds at this moment.
                _tempWorldRankList = MonoSingleton<RankManager>.instance.goldLadderInfo;
                _currWorldRankList.AddRange(_tempWorldRankList);
                break;
            case ERankingPageType.Friend:
                if (MonoSingleton<RankManager>.instance.FriendLadderInfos.Count > _currFriendRankList.Count)
                {
                    count = (((MonoSingleton<RankManager>.instance.FriendLadderInfos.Count - _currFriendRankList.Count) >= num)?num:(MonoSingleton<RankManager>.instance.FriendLadderInfos.Count - _currFriendRankList.Count));
                    _tempLoadFriendList = MonoSingleton<RankManager>.instance.FriendLadderInfos.GetRange(_currFriendRankList.Count, count);
                    _currFriendRankList.AddRange(_tempLoadFriendList);
                }
                break;

            case ERankingPageType.PageCount:
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 加载更多
    /// </summary> 
    IEnumerator StartLoadMore()
    {

        Debug.Log("Load More");
        // Returns at once while RankManager is still loading, so a second drag or click during a
        // fetch starts no new request.
        if (MonoSingleton<RankManager>.instance.dataState == EDataState.LOADING)
            yield break;

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_LOADMORE"));

        // Asks RankManager for 5 more gold-ladder entries starting at the current world count plus
        // one. With 20 entries shown, the call receives 21 and 5. The loop after the call waits
        // for READY_TO_SHOW.
        yield return MonoSingleton<RankManager>.instance.StartCoroutine(MonoSingleton<RankManager>.instance.InitGoldRankListInfo(_currWorldRankList.Count + 1, 5));
        while (MonoSingleton<RankManager>.instance.dataState != EDataState.READY_TO_SHOW)
        {
            yield return null;
        }

        // Load-more always targets the world page, whichever page is current.
        AddRankDataByNum(ERankingPageType.World,5);
        RefreshRankList(_currWorldRankList, ERankingPageType.World);
        // Details are requested for _tempWorldRankList, which after the world append is
        // RankManager's gold list.
        StartCoroutine(StartLoadDetailInfo(_tempWorldRankList, currPageLoad));
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// 刷新排行榜List的样式
    /// </summary>
    void RefreshRankList(List<UserLadderInfo> infoList, ERankingPageType type)
    {

        // Makes the page pool the same length as infoList; a null list counts as empty. For
        // example, with a pool of 8 cells and 5 entries, cells 5 to 7 lose their info, are hidden
        // and leave the pool but stay under the content root. With a pool of 3 cells, 2 more are
        // created.
        int count = infoList == null ? 0 : infoList.Count;
        if (_uiAllrankList[((int)type)].Count > count)
        {
            for (int i = count; i < _uiAllrankList[((int)type)].Count; i++)
            {
                _uiAllrankList[((int)type)][i].info = null;
                _uiAllrankList[((int)type)][i].gameObject.SetActive(false);

            }
            _uiAllrankList[((int)type)].RemoveRange(count, _uiAllrankList[((int)type)].Count - count);
        }
        else if (_uiAllrankList[((int)type)].Count < count)
        {
            for (int i = _uiAllrankList[((int)type)].Count; i < count; i++)
            {
                _uiAllrankList[((int)type)].Add(CreateRankCell(type));
            }
        }

        for (int i = 0; i < count; i++)
        {
            _uiAllrankList[((int)type)][i].info = infoList[i];
            // Each cell gets its entry and the PVP reward item for that entry's rank.
            _uiAllrankList[((int)type)][i].InitReward(PVPDataManager.instance.GetPVPRewardItem(infoList[i].rank));
        }
    }

    UIControlDuelRankCell CreateRankCell(ERankingPageType type)
    {
        GameObject uiPlayerRankingCell = null;
        UIControlDuelRankCell script = null;
        // If the content root has no child at index pool.Count, it clones the last child, or loads
        // the prefab from Resources when the root is empty. The clone is parented without keeping
        // world position. Otherwise the hidden child at that index, left by an earlier shrink, is
        // reused.
        if (_contentRootList[((int)type)].transform.childCount <= _uiAllrankList[((int)type)].Count)
        {
            var cpCell = _contentRootList[((int)type)].transform.childCount > 0 ? _contentRootList[((int)type)].transform.GetChild(_contentRootList[((int)type)].transform.childCount - 1).gameObject : Resources.Load<GameObject>("UIControlRankingCell");
            uiPlayerRankingCell = GameObject.Instantiate(cpCell);
            uiPlayerRankingCell.name = string.Format("UIControlRankingCell {0}", _uiAllrankList[((int)type)].Count);
            script = uiPlayerRankingCell.GetComponent<UIControlDuelRankCell>();
            script.gameObject.transform.SetParent(_contentRootList[((int)type)].transform, false);
        }
        else
        {
            uiPlayerRankingCell = _contentRootList[((int)type)].transform.GetChild(_uiAllrankList[((int)type)].Count).gameObject;
            script = uiPlayerRankingCell.GetComponent<UIControlDuelRankCell>();
        }
        // Cloned and reused cells are reset and activated the same way.
        script.InitDefault();
        uiPlayerRankingCell.gameObject.SetActive(true);
        return script;
    }

    /// <summary>
    /// Only the displayed entry lists are cleared. The temp lists and cell pools are kept.
    /// </summary>
    void ClearAll()
    {
        _currbronzeRankList.Clear();
        _currsilverRankList.Clear();
        _currgoldRankList.Clear();
        _currWorldRankList.Clear();
        _currFriendRankList.Clear();
    }

    #region private button
    /// <summary>
    /// 点击标签页
    /// </summary>
    void OnClickTab(object obj, UnityEngine.EventSystems.PointerEventData data)
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        Debug.Log("click" + (obj as Component).gameObject.name);
        // The page is chosen by the clicked object's name. Only "TabWorld" and "TabFriend" switch
        // pages; other tab names just play the sound.
        switch ((obj as Component).gameObject.name)
        {
            case "TabWorld":
                SwitchTab(ERankingPageType.World);
                currPageLoad = ERankingPageType.World;
                RefreshRankList(_currWorldRankList, currPageLoad);
                RefreshOwnInfo();
                break;
            case "TabFriend":
                SwitchTab(ERankingPageType.Friend);
                currPageLoad = ERankingPageType.Friend;
                RefreshRankList(_currFriendRankList, currPageLoad);
                RefreshOwnInfo();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 加载更多
    /// </summary>
    public void OnClickLoadMore()
    {
        StartCoroutine(StartLoadMore());
    }

    /// <summary>
    /// 判断ScrollView的拖拽位置
    /// </summary>
    public void OnScrollViewDragEnd()
    {
        // dis is the content height minus the page screen height. Load-more only fires when the
        // content is taller and the drag ends at or past that offset. For example, with content
        // 1200 high and a screen 800 high, dis is 400, so a drag ending at y 400 or more loads
        // more.
        float dis = _contentRootList[((int)currPageLoad)].GetComponent<RectTransform>().sizeDelta.y - tabScreenList[((int)currPageLoad)].GetComponent<RectTransform>().sizeDelta.y;
        if (dis > 0)
        {
            if (_contentRootList[((int)currPageLoad)].GetComponent<RectTransform>().anchoredPosition.y >= dis)  // 判断拖拽的结束位置是否到达底部
            {
                OnClickLoadMore();
                Debug.Log("Load more");
            }
        }
    }

    public void OnBtnCloseClicked()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1, false);
        // Sets UIManager's top screen type to ARENA and logs navigation from the leaderboard to
        // the arena as a dialog close.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_LEADERBOARD,
                                                          AnalyticsLogger.EScreenType.ARENA,
                                                          AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
    }

    void OnClickRewardInfo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);

        GameObject cpDlg = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(DIALOG_DUEL_REWARDINFO, true, true);

        var dlg = GameObject.Instantiate(cpDlg);
        dlg.transform.SetParent(MonoSingleton<GameManager>.instance.dialogContainer.transform);
        // The reward-info dialog is added as the first child of the dialog container and stretched
        // to fill it with zero offsets.
        dlg.GetComponent<RectTransform>().SetAsFirstSibling();
        dlg.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        dlg.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        dlg.transform.localScale = Vector3.one;
        UIDialogDuelRewardInfo sc = dlg.GetComponent<UIDialogDuelRewardInfo>();

        // The player's rank is passed as the score, or -1 when the own cell has no info, as after
        // an unranked server reply.
        int _score = -1;
        if (_ownrankCell.info != null)
        {
            _score = _ownrankCell.info.rank;
        }
        sc.Init(PVPDataManager.instance.PvpReward, _score);
        sc.InitDuelPoint();
    }
    #endregion
}
