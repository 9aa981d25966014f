/*
 * Shows the player's friends as cells that can send or collect daily gifts, singly or all at once,
 * and switches to a separate layout for deleting friends. Init resets the ready flag and starts
 * two coroutines in parallel: one fetches the friend list and builds cells, the other asks
 * FriendManager for today's gift record and then the gift mail list. Their callbacks fill
 * sendedRecords and receiveRecords and set each cell's state. giftStateDic remembers the last
 * state per friend id so it can be re-applied after layout switches. The loading overlay closes
 * once this panel and UIPanelFriendMessage both report their lists ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Dobble.Net;

public class UIPanelFriendList : UIBase
{
    /// <summary>
    /// Asset key that CreateFriendCell passes to ResourceManager.GetAsset to load the cell prefab.
    /// </summary>
    private const string FRIEND_CELL = "UIControlFriendCell";

    /// <summary>
    /// Today's counts, written only by RefreshGiftBtnState. CreateFriendCell, OnFinishSendGift,
    /// OnFinishGetGiftMailList and InitGiftHint read the receive count to decide whether a cell may
    /// still show GETTING.
    /// </summary>
    public static int CUR_SENDGIFT_COUNT = 0;
    public static int CUR_RECEIVEGIFT_COUNT = 0;

    /// <summary>
    /// Daily caps; a count at or above its cap disables the matching all-button, e.g. sendCount 5
    /// &gt;= 5 turns _btnSendAll off.
    /// </summary>
    public static int MAX_SENDGIFT_COUNT = 5;
    public static int MAX_RECEIVEGIFT_COUNT = 5;

    [SerializeField]
    private RectTransform _rtfFriendsContent;
    [SerializeField]
    private RectTransform _rtfLayoutNormal;
    [SerializeField]
    private Button _btnDeleteMode;
    [SerializeField]
    private Button _btnSendAll;
    [SerializeField]
    private Button _btnGetAll;
    [SerializeField]
    private Button _btnBack;
    [SerializeField]
    private Text _txtSendNum;
    [SerializeField]
    private Text _txtReceiveNum;

    //DeleteFriend
    [Header("DeleteFriend")]
    [SerializeField]
    private RectTransform _rtfLayoutDelete;
    [SerializeField]
    private RectTransform _rtfDialogDeleteFriend;
    [SerializeField]
    private GameObject _goRope;
    [SerializeField]
    private Button _btnSureDelete;
    [SerializeField]
    private Button _btnCloseDialog;
    [SerializeField]
    private Button _btnBackToNormal;
    [SerializeField]
    private RectTransform _rtfDeleteModeContent;

    [SerializeField]
    private GameObject _goInviteBottomRopeL;
    [SerializeField]
    private GameObject _goInviteBottomRopeR;

    /// <summary>
    /// Every cell this panel created, in creation order. Layout switches re-parent these cells
    /// between _rtfFriendsContent and _rtfDeleteModeContent, and Clear destroys them.
    /// </summary>
    private List<UIControlFriendCell> uiControlFriends = new List<UIControlFriendCell>();

    /// <summary>
    /// Ids of friends already gifted today, taken from the record callback plus each successful
    /// single send. They pick SENDED over SENDING and are skipped by send-all.
    /// </summary>
    private List<string> sendedRecords = new List<string>();
    /// <summary>
    /// Ids whose gift can still be collected. The mail list callback replaces the list, and each
    /// successful collect removes its id. It drives the GETTING state, get-all and the gift hint.
    /// </summary>
    private List<string> receiveRecords = new List<string>();


    /// <summary>
    /// Last state set per friend id. It is re-applied after InitLayoutType so a cell moved back to
    /// the gift layout shows the same state as before.
    /// </summary>
    private Dictionary<string, UIControlFriendCell.EGiftState> giftStateDic = new Dictionary<string, UIControlFriendCell.EGiftState>();
    /// <summary>
    /// Static ready flag: Init clears it and the friend callback sets it after building cells. It
    /// is checked together with UIPanelFriendMessage.IsInitEnd so loading hides only when both
    /// panels are ready.
    /// </summary>
    public static bool IsInitEnd = false;

    /// <summary>
    /// Set by OnFinishGetGiftRecords. InitGiftHint waits on it so the hint is computed after the
    /// day's counts are known.
    /// </summary>
    public bool isFinishGetGiftRecord = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        _btnDeleteMode.interactable = true;
        _rtfLayoutNormal.gameObject.SetActive(true);
        _rtfLayoutDelete.gameObject.SetActive(false);
        // Restores the normal layout each time the panel is shown. Every cell goes back to the
        // gift content with its stored state, matched by scanning giftStateDic for its id.
        foreach (var item in uiControlFriends)
        {
            item.transform.SetParent(_rtfFriendsContent);
            item.InitLayoutType(UIControlFriendCell.ECellLayoutType.Gift);
            foreach (var state in giftStateDic)
            {
                if (item.friendInfo.internalId == state.Key)
                {
                    item.GiftState = state.Value;
                }
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Escape closes the innermost open layer first: the delete dialog, then the delete layout, and
    /// only then leaves the panel.
    /// </summary>
    protected override void OnEscape()
    {
        if (_rtfDialogDeleteFriend.gameObject.activeInHierarchy)
        {
            OnClickCloseDialog();
        }
        else if (_rtfLayoutDelete.gameObject.activeInHierarchy)
        {
            OnClickBackToNormal();
        }
        else if (_rtfLayoutNormal.gameObject.activeInHierarchy)
        {
            OnClickBackToMainMenu();
        }
    }

    #region Unity lifecycle


    private void Start()
    {
        _rtfLayoutNormal.gameObject.SetActive(true);
        _rtfLayoutDelete.gameObject.SetActive(false);
        _btnDeleteMode.onClick.AddListener(OnClickDeleteMode);
        _btnBackToNormal.onClick.AddListener(OnClickBackToNormal);
        _btnSendAll.onClick.AddListener(OnClickSendAllGift);
        _btnGetAll.onClick.AddListener(OnClickGetAllGift);
        _btnCloseDialog.onClick.AddListener(OnClickCloseDialog);
        _btnBack.onClick.AddListener(OnClickBackToMainMenu);

        // These three handlers are removed in OnDestroy, so FriendManager keeps no reference to a
        // destroyed panel.
        MonoSingleton<FriendManager>.instance.onFinishSendGift += OnFinishSendGift;
        MonoSingleton<FriendManager>.instance.onFinishGetGift += OnFinishGetGift;

        MonoSingleton<FriendManager>.instance.onFinishAgree += OnFinishAgreeFriend;
    }

    private void OnDestroy()
    {
        MonoSingleton<FriendManager>.instance.onFinishSendGift -= OnFinishSendGift;
        MonoSingleton<FriendManager>.instance.onFinishGetGift -= OnFinishGetGift;

        MonoSingleton<FriendManager>.instance.onFinishAgree -= OnFinishAgreeFriend;
    }



    /// <summary>
    /// 检测有没必要按钮是否能点
    /// </summary>
    /// <param name="sendCount">送出次数</param>
    /// <param name="receiveCount">收到次数</param>
    void RefreshGiftBtnState(int sendCount, int receiveCount)
    {
        // Stores the counts in the shared statics first, so the checks later in the calling
        // callbacks already see the new values.
        CUR_SENDGIFT_COUNT = sendCount;
        CUR_RECEIVEGIFT_COUNT = receiveCount;

        if (sendCount >= MAX_SENDGIFT_COUNT)
        {
            _btnSendAll.interactable = false;
        }
        else
        {
            _btnSendAll.interactable = true;
        }

        // Once the receive cap is reached, every cell loses GETTING and the friend gift hint is
        // cleared. A cell becomes SENDED if that friend was gifted today, otherwise SENDING.
        // Example: receiveCount 5 with friend A in sendedRecords gives A SENDED and every other
        // friend SENDING.
        if (receiveCount >= MAX_RECEIVEGIFT_COUNT)
        {
            //将主界面和列表界面的礼物提示取消
            UIHintController.instance.SetHint(UIHintController.EFriendHint.FriendGift, false);
            foreach (var item in uiControlFriends)
            {
                UIControlFriendCell.EGiftState state = UIControlFriendCell.EGiftState.SENDING;
                if (sendedRecords.Contains(item.friendInfo.internalId))
                {
                    state = UIControlFriendCell.EGiftState.SENDED;
                }
                item.GiftState = state;
                giftStateDic[item.friendInfo.internalId] = state;
            }
            _btnGetAll.interactable = false;


        }
        else
        {
            _btnGetAll.interactable = true;
        }
    }
    #endregion


    /// <summary>
    /// 获取好友
    /// </summary>
    IEnumerator RunGetFriend()
    {
        _goInviteBottomRopeL.gameObject.SetActive(false);
        _goInviteBottomRopeR.gameObject.SetActive(false);
        // Ropes stay hidden unless the fetched list has at least one friend.
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        // The success callback replaces FriendManager.friends and builds one cell per friend. The
        // error callback hides loading without setting IsInitEnd.
        MonoSingleton<FriendManager>.instance.GetFriends
            (
                (List<Friend> friends) =>
                {
                    MonoSingleton<FriendManager>.instance.friends = friends;
                    Debugger.Log(string.Format("<color=green> get friend sucess :{0}</color>", friends.Count));
                    if (friends != null && friends.Count > 0)
                    {
                        _goInviteBottomRopeL.gameObject.SetActive(true);
                        _goInviteBottomRopeR.gameObject.SetActive(true);
                    }
                    foreach (Friend friend in friends)
                    {
                        CreateFriendCell(friend);

                    }
                    IsInitEnd = true;
                    if (UIPanelFriendMessage.IsInitEnd)
                    {
                        MonoSingleton<LoadingManager>.instance.HideLoading();
                    }
                },
                (NetError e) =>
                {
                    MonoSingleton<LoadingManager>.instance.HideLoading();
                    Debugger.Log(string.Format("<color=red> {0} </color>", e.message));
                }
            );
        // Yields a single frame; the request finishes through the callbacks above, not through
        // this coroutine.
        yield return null;
    }



    /// <summary>
    /// 创建好友Cell
    /// </summary>
    void CreateFriendCell(Friend friendInfo)
    {
        GameObject go = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FRIEND_CELL, true, true);
        GameObject friendObj = GameObject.Instantiate(go);

        friendObj.transform.SetParent(_rtfFriendsContent);
        // Each new cell is inserted at sibling index 2, so cells created later sit above earlier
        // ones, after the first two children.
        friendObj.GetComponent<RectTransform>().SetSiblingIndex(2);
        friendObj.transform.localPosition = Vector3.zero;
        friendObj.transform.localScale = Vector3.one;

        UIControlFriendCell uiFriend = friendObj.GetComponent<UIControlFriendCell>();
        uiFriend.Init(friendInfo, UIControlFriendCell.ECellLayoutType.None);
        // Defaults to SENDING and becomes SENDED if already gifted. GETTING overrides both while
        // the receive cap is not reached and a gift is pending. Example: gifted friend, pending
        // gift, CUR 2 < 5 gives GETTING.
        UIControlFriendCell.EGiftState state = UIControlFriendCell.EGiftState.SENDING;
        if (sendedRecords.Contains(friendInfo.internalId))
        {
            state = UIControlFriendCell.EGiftState.SENDED;
        }
        //还可以接收礼物，并且领取列表有此好友
        if (CUR_RECEIVEGIFT_COUNT < MAX_RECEIVEGIFT_COUNT && receiveRecords.Contains(friendInfo.internalId))
        {
            state = UIControlFriendCell.EGiftState.GETTING;
        }
        uiFriend.GiftState = state;
        giftStateDic[friendInfo.internalId] = state;
        // Button results from this cell are routed to OnClickBtnOption.
        uiFriend.onResult = OnClickBtnOption;

        uiControlFriends.Add(uiFriend);
    }

    IEnumerator RunGetGiftState()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        isFinishGetGiftRecord = false;
        // Each handler is subscribed before its FriendManager coroutine starts, and each handler
        // unsubscribes itself. The record request finishes before the mail list request begins.
        MonoSingleton<FriendManager>.instance.onFinishGetgiftRecord += OnFinishGetGiftRecords;
        yield return MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetFriendGiftRecord());


        MonoSingleton<FriendManager>.instance.onFinishGetGiftMailList += OnFinishGetGiftMailList;
        yield return MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetFriendGiftMailList());



        // Hides loading only if both friend lists are already built; otherwise the friend callback
        // in RunGetFriend hides it later.
        if (IsInitEnd && UIPanelFriendMessage.IsInitEnd)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
        }
    }


    #region 界面事件

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        // Both coroutines run concurrently, so friends and gift data can arrive in either order.
        // Gift callbacks update cells that already exist, and CreateFriendCell checks the records
        // for cells built later.
        MonoSingleton<LinkAccountManager>.instance.ValidateLinkedInfo();
        IsInitEnd = false;
        StartCoroutine(RunGetFriend());
        StartCoroutine(RunGetGiftState());
    }



    /// <summary>
    /// 清理
    /// </summary>
    public void Clear()
    {
        // Destroys the cell objects and empties the list. sendedRecords, receiveRecords and
        // giftStateDic are left as they are.
        foreach (var item in uiControlFriends)
        {
            Destroy(item.gameObject);
        }
        uiControlFriends.Clear();
    }

    private void OnClickDeleteMode()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        _btnDeleteMode.interactable = false;
        _rtfLayoutNormal.gameObject.SetActive(false);
        _rtfLayoutDelete.gameObject.SetActive(true);
        // The rope shows only while at least one friend cell exists.
        _goRope.SetActive(uiControlFriends.Count > 0);
        foreach (var item in uiControlFriends)
        {
            item.transform.SetParent(_rtfDeleteModeContent);
            item.InitLayoutType(UIControlFriendCell.ECellLayoutType.DelectFriend);
        }
    }

    private void OnClickBackToNormal()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        _btnDeleteMode.interactable = true;
        _rtfLayoutNormal.gameObject.SetActive(true);
        _rtfLayoutDelete.gameObject.SetActive(false);
        foreach (var item in uiControlFriends)
        {
            item.transform.SetParent(_rtfFriendsContent);
            item.InitLayoutType(UIControlFriendCell.ECellLayoutType.Gift);
            foreach (var state in giftStateDic)
            {
                if (item.friendInfo.internalId == state.Key)
                {
                    item.GiftState = state.Value;
                }
            }
        }
    }

    private void OnClickCloseDialog()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        _rtfDialogDeleteFriend.gameObject.SetActive(false);
    }

    private void OnClickBackToMainMenu()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // The top screen is set to the main menu before FriendController.Quit runs.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<FriendController>.instance.Quit();
    }

    /// <summary>
    /// 一键赠送全部
    /// </summary>
    void OnClickSendAllGift()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        StartCoroutine(StartSendAllGift());
    }

    /// <summary>
    /// Sends one request at a time, waiting for each RunSendGift before the next. sendedRecords is
    /// checked at every step, so ids that OnFinishSendGift added earlier in the loop are skipped.
    /// </summary>
    IEnumerator StartSendAllGift()
    {
        foreach (var item in uiControlFriends)
        {
            if (!sendedRecords.Contains(item.friendInfo.internalId))
            {
                yield return MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunSendGift(item.friendInfo.internalId));
            }
        }
    }

    /// <summary>
    /// 一键回赠全部
    /// </summary>
    void OnClickGetAllGift()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        StartCoroutine(StartGetAllGift());
    }

    /// <summary>
    /// Collects one pending gift at a time for friends listed in receiveRecords. Each success runs
    /// OnFinishGetGift, which removes that id from the list.
    /// </summary>
    IEnumerator StartGetAllGift()
    {
        foreach (var item in uiControlFriends)
        {
            if (receiveRecords.Contains(item.friendInfo.internalId))
            {
                yield return MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetGift(item.friendInfo.internalId));
            }
        }
    }


    /// <summary>
    /// 删除
    /// </summary>
    void OnClickBtnOption(UIControlFriendCell uiControlFriend, UIControlFriendCell.ECellBtnType type)
    {
        // Only the Delete button is handled. Friends whose source is not PlayFab get an error hint
        // and no dialog.
        if (type == UIControlFriendCell.ECellBtnType.Delete)
        {
            if (uiControlFriend.friendInfo.EfriendSouce != EFriendSource.PlayFab)
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR1"), 1.0f);
                return;
            }
            _rtfDialogDeleteFriend.gameObject.SetActive(true);
            // Listeners are replaced on every open, so confirming deletes only the friend most
            // recently chosen.
            _btnSureDelete.onClick.RemoveAllListeners();
            _btnSureDelete.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySFX("SFX_Button");
                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunDeleteFriend(uiControlFriend.friendInfo.internalId));
                // The result arrives in OnFinishDeleteFriend, which detaches this handler again.
                MonoSingleton<FriendManager>.instance.onFinishDeleteFriend += OnFinishDeleteFriend;
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
            });
        }
    }

    void OnFinishDeleteFriend(ErrorCode errorCode, string id)
    {
        // Loading and the dialog close whatever the result. Only InvalidRemoveFriendTime gets a
        // dedicated hint.
        MonoSingleton<FriendManager>.instance.onFinishDeleteFriend -= OnFinishDeleteFriend;
        MonoSingleton<LoadingManager>.instance.HideLoading();
        _rtfDialogDeleteFriend.gameObject.SetActive(false);
        if (errorCode == ErrorCode.InvalidRemoveFriendTime)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR2"), 1.0f);

        }
        if (errorCode == ErrorCode.None)
        {
            UIControlFriendCell item = uiControlFriends.Find((UIControlFriendCell s) =>
            {
                if (s.friendInfo.internalId == id)
                {
                    return true;
                }
                return false;
            });
            // On success, the cell with that id is destroyed and dropped. The rope is refreshed,
            // and the first matching entry is removed from FriendManager.friends. Its giftStateDic
            // entry is kept.
            if (item != null)
            {
                Destroy(item.gameObject);
                uiControlFriends.Remove(item);
                _goRope.SetActive(uiControlFriends.Count > 0);
                if (MonoSingleton<FriendManager>.instance.friends.Find((Friend s) =>
                {
                    if (s.internalId == id)
                        return true;
                    return false;
                }) != null)
                {
                    MonoSingleton<FriendManager>.instance.friends.Remove(MonoSingleton<FriendManager>.instance.friends.Find((Friend s) =>
                    {
                        if (s.internalId == id)
                            return true;
                        return false;
                    }));
                }
            }
        }

    }


    /// <summary>
    /// 单一赠送回调
    /// </summary>
    void OnFinishSendGift(ErrorCode errorCode, int sendCount, int receiveCount, string ID)
    {
        // Labels and button state come from the counts in the callback. The sent friend becomes
        // SENDED, then any cell still collectable is set to GETTING, overriding SENDED for the
        // same friend. Example: sending to A, who has a pending gift, with receive 3 < 5 leaves A
        // as GETTING.
        if (errorCode == ErrorCode.None)
        {
            if (_txtSendNum != null)
            {
                _txtSendNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_SENDNUMBER2"), sendCount);
            }
            if (_txtReceiveNum != null)
            {
                _txtReceiveNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_GETNUMBER2"), receiveCount);
            }


            RefreshGiftBtnState(sendCount, receiveCount);

            foreach (var item in uiControlFriends)
            {
                if (item.friendInfo.internalId == ID)
                {
                    item.GiftState = UIControlFriendCell.EGiftState.SENDED;
                    giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.SENDED;
                }

                //还可以接收礼物，并且领取列表有此好友
                if (CUR_RECEIVEGIFT_COUNT < MAX_RECEIVEGIFT_COUNT && receiveRecords.Contains(item.friendInfo.internalId))
                {
                    item.GiftState = UIControlFriendCell.EGiftState.GETTING;
                    giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.GETTING;
                }
            }
            // Added after the loop, so the GETTING check above still sees the previous
            // sendedRecords.
            sendedRecords.Add(ID);
        }
        else if (errorCode == ErrorCode.MaxGiftSendNum)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_SENDENERGY_LIMIT"), 1.0f);
        }
    }


    /// <summary>
    /// 单一领取回调
    /// </summary>
    void OnFinishGetGift(ErrorCode errorCode, int sendCount, int receiveCount, string ID)
    {
        // Labels and buttons refresh from the callback counts. The collected friend's cell falls
        // back to SENDED or SENDING depending on sendedRecords.
        if (errorCode == ErrorCode.None)
        {
            if (_txtSendNum != null)
            {
                _txtSendNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_SENDNUMBER2"), sendCount);
            }
            if (_txtReceiveNum != null)
            {
                _txtReceiveNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_GETNUMBER2"), receiveCount);
            }
            RefreshGiftBtnState(sendCount, receiveCount);


            foreach (var item in uiControlFriends)
            {
                if (item.friendInfo.internalId == ID)
                {
                    if (sendedRecords.Contains(ID))
                    {
                        item.GiftState = UIControlFriendCell.EGiftState.SENDED;
                        giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.SENDED;
                    }
                    else
                    {
                        item.GiftState = UIControlFriendCell.EGiftState.SENDING;
                        giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.SENDING;
                    }

                }
            }
            // The id is removed before the hint is recomputed, so the hint goes off once no
            // pending gifts remain or the cap is hit.
            receiveRecords.Remove(ID);

            //还可以接收礼物，并且列表有记录
            bool isGiftHint = receiveCount < MAX_RECEIVEGIFT_COUNT && receiveRecords.Count > 0;
            UIHintController.instance.SetHint(UIHintController.EFriendHint.FriendGift, isGiftHint);

            // Each successful collect credits one energy, saves the profile and logs one analytics
            // drop.
            MonoSingleton<EnergyManager>.instance.AddRewardEnergy(1);
            UserProfileManager.instance.Save();
            // Hour, minute, second and millisecond are appended without separators. Example:
            // 9:05:07.042 gives "95742", so the id ends in "_95742".
            string sequenceID = "receive_energy_" + UserProfile.current.account.id + "_" + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                player_id: "player",
                get_item: true,
                context: AnalyticsLogger.EContext.FRIEND_GIFT,
                item_from: AnalyticsLogger.EItemFrom.FRIEND,
                item_to: AnalyticsLogger.EItemTo.INVENTORY,
                item_class: "energy",
                item_grade: "energy",
                item_count: 1,
                sequence_id: sequenceID,
                currency_type: "energy");

            // Mails with type 13 from the collected friend's id are marked picked.
            foreach (MailInfo mail in UserProfile.current.gameInfo.mailInfos.Values)
            {
                if (mail.type == 13 && mail.sender == ID)
                {
                    mail.picked = true;
                }
            }
        }
        // A failed collect because of the daily receive cap shows only a hint.
        if (errorCode == ErrorCode.MaxGiftReceiveNum)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_GETENERGY_LIMIT"), 1.0f);
        }
    }

    void OnFinishSendGiftAll()
    {
        MonoSingleton<FriendManager>.instance.onFinishSendAllGift -= OnFinishSendGiftAll;
    }
    void OnFinishGetGiftAll()
    {
        MonoSingleton<FriendManager>.instance.onFinishGetAllGift -= OnFinishGetGiftAll;
    }

    /// <summary>
    /// If the receive cap is already reached, receiveRecords and the cells stay unchanged.
    /// Otherwise the returned ids replace receiveRecords and their cells become GETTING.
    /// </summary>
    void OnFinishGetGiftMailList(List<string> ids)
    {
        MonoSingleton<FriendManager>.instance.onFinishGetGiftMailList -= OnFinishGetGiftMailList;

        //如果已经收礼物超过最大值了，就不初始化收礼物列表
        if (CUR_RECEIVEGIFT_COUNT < MAX_RECEIVEGIFT_COUNT)
        {
            receiveRecords = ids;
            foreach (var item in uiControlFriends)
            {
                if (ids.Contains(item.friendInfo.internalId))
                {
                    item.GiftState = UIControlFriendCell.EGiftState.GETTING;
                    giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.GETTING;
                }
            }
        }

        // The hint waits for the record callback because it depends on the receive count that
        // callback sets.
        StartCoroutine(InitGiftHint());
    }


    IEnumerator InitGiftHint()
    {
        // Polls once per frame until OnFinishGetGiftRecords has run. Then the hint turns on only
        // if the cap is not reached and a pending gift remains.
        while (!isFinishGetGiftRecord)
        {
            yield return null;
        }
        bool isGiftHint = CUR_RECEIVEGIFT_COUNT < MAX_RECEIVEGIFT_COUNT && receiveRecords.Count > 0;
        UIHintController.instance.SetHint(UIHintController.EFriendHint.FriendGift, isGiftHint);
    }

    void OnFinishGetGiftRecords(long timestamp, int sendcount, int getcount, List<string> ids)
    {
        MonoSingleton<FriendManager>.instance.onFinishGetgiftRecord -= OnFinishGetGiftRecords;
        isFinishGetGiftRecord = true;
        // The timestamp is divided by 1000 before conversion. Its date is compared with today's
        // UTC date to decide whether the stored counts still apply.
        System.DateTime dateTime = TimeUtility.ToDateTime(timestamp / 1000);
        if (System.DateTime.UtcNow.Date != dateTime.Date)
        {
            // A record from another day shows 0/0 and re-enables both buttons. sendedRecords and
            // the cell states are left unchanged.
            _txtSendNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_SENDNUMBER2"), 0);
            _txtReceiveNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_GETNUMBER2"), 0);
            RefreshGiftBtnState(0, 0);
        }
        else
        {
            // A record from today applies both counts and replaces sendedRecords with the returned
            // ids, marking those friends' cells SENDED.
            _txtSendNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_SENDNUMBER2"), sendcount);
            _txtReceiveNum.text = string.Format(LocalizationManager.Get("LOC_FRIENDS_GETNUMBER2"), getcount);
            RefreshGiftBtnState(sendcount, getcount);

            sendedRecords = ids;
            foreach (var item in uiControlFriends)
            {
                if (ids.Contains(item.friendInfo.internalId))
                {
                    item.GiftState = UIControlFriendCell.EGiftState.SENDED;
                    giftStateDic[item.friendInfo.internalId] = UIControlFriendCell.EGiftState.SENDED;
                }
            }
        }
    }

    void OnFinishAgreeFriend(ErrorCode errorCode, string PlayfabID)
    {
        // On an accepted request for someone not yet in FriendManager.friends, a profile summary
        // is fetched. The result becomes a PlayFab-sourced Friend whose level is derived from exp,
        // and a cell is built for it.
        if (errorCode == ErrorCode.None && MonoSingleton<FriendManager>.instance.friends.Find((Friend s) => { if (s.internalId == PlayfabID) return true; return false; }) == null)
        {
            MonoSingleton<UserPortraitManager>.instance.GetSimplifiedPlayerInfo(
                (SimplifiedPlayerInfo info) =>
                {
                    Friend friend = new Friend();
                    friend.duelPoint = info.duelPoint;
                    friend.icon = info.iconId;
                    friend.internalId = PlayfabID;
                    friend.level = GamePlayDataManager.instance.GetLevelByExp(info.exp);
                    friend.name = info.nickName;
                    friend.EfriendSouce = EFriendSource.PlayFab;
                    CreateFriendCell(friend);
                }
                , PlayfabID);
        }
    }

    #endregion
}
