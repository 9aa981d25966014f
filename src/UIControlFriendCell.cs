/*
 * Drives one row of a friends list. Init fills the portrait, level, name, duel points and an
 * arena-based background from a Friend record, then InitLayoutType shows only the buttons for the
 * row's layout. Clicks go through OnClickBtnOption, which checks the panel-wide send and receive
 * limits, subscribes a completion handler, notifies onResult and, for most actions, starts a
 * FriendManager coroutine and shows the loading overlay. Each completion handler removes itself
 * from its FriendManager event, then updates the row's buttons or shows a hint; all but the delete
 * handler also hide the loading overlay. Clicking the portrait opens the profile dialog for
 * friendInfo.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
public class UIControlFriendCell : MonoBehaviour
{
    /// <summary>
    /// Identifies the action a click triggers. It is passed to onResult so the owner knows which
    /// request started.
    /// </summary>
    public enum ECellBtnType
    {
        None = 0,
        Send,
        Get,
        Check,
        Delete,
        Add,
        Agree,
        Refuse
    }

    /// <summary>
    /// Chooses which button set InitLayoutType reveals; None leaves every action button hidden.
    /// </summary>
    public enum ECellLayoutType
    {
        None = 0,
        /// <summary>
        /// 赠送界面，一键赠送，收取按钮
        /// </summary>
        Gift,
        /// <summary>
        /// 可选择
        /// </summary>
        SelectCheck,
        /// <summary>
        /// 删除好友
        /// </summary>
        DelectFriend,
        /// <summary>
        /// 添加好友,申请好友
        /// </summary>
        AddFriend,
        /// <summary>
        /// 通知列表，同意，拒绝
        /// </summary>
        Notify
    }

    /// <summary>
    /// Drives the send and get buttons through SwitchToGiftState. GETTING shows only the get
    /// button, SENDING shows an enabled send button, and SENDED and SEND_DIABLE both show a
    /// disabled send button.
    /// </summary>
    public enum EGiftState
    {
        GETTING,
        SENDING,
        SENDED,
        SEND_DIABLE,
    }

    private const string SP_PVP_THEME_ITEM_BG = "PVPThemeBg";
    private const string DIALOG_PLAYER_PROFILE = "UIDialogProfile";

    /// <summary>
    /// Raised with this cell and the button type once a Send, Get, Delete, Add, Agree or Refuse
    /// click passes its checks. It is not raised for None or Check, or when a limit or full energy
    /// stops the click.
    /// </summary>
    public Callback<UIControlFriendCell, ECellBtnType> onResult;

    [SerializeField]
    Image _imgPortrait;
    [SerializeField]
    Text _txtLevel;
    [SerializeField]
    Image _imgBg;
    [SerializeField]
    Text _txtName;
    [SerializeField]
    Text _txtDuelPoint;

    [SerializeField]
    Button _btnSendGift;
    [SerializeField]
    Button _btnGetGift;

    [SerializeField]
    Button _btnDelete;
    [SerializeField]
    Button _btnAdd;
    [SerializeField]
    Button _btnAgree;
    [SerializeField]
    Button _btnRefuse;


    [SerializeField]
    Button _btnCheck;
    [SerializeField]
    GameObject _goCheckMark;
    [SerializeField]
    GameObject _goFacebookMark;
    [SerializeField]
    GameObject _goWelvinorMark;
    /// <summary>
    /// Template cloned after a successful gift claim; the clone is what gets moved and destroyed,
    /// while this object is left untouched.
    /// </summary>
    [SerializeField]
    GameObject _energyAddVFX;

    private SpriteSet _spSetThemeItemBg;

    private bool _isSelect = false;
    /// <summary>
    /// Only stored here. The buttons reflect it once the GiftState setter runs; until then Awake
    /// leaves both gift buttons hidden.
    /// </summary>
    private EGiftState _giftState = EGiftState.SENDED;

    /// <summary>
    /// Set by Init. Its internalId goes with every request and it is handed to the profile dialog,
    /// so Init must run before any click.
    /// </summary>
    public Friend friendInfo;
    
    /// <summary>
    /// Loads the background sprite set on first use and reuses the cached set for every later Init
    /// on this cell.
    /// </summary>
    private SpriteSet spSetThemeItemBg
    {
        get
        {
            if (_spSetThemeItemBg == null)
            {
                _spSetThemeItemBg = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(SP_PVP_THEME_ITEM_BG, true, true);
            }

            return _spSetThemeItemBg;
        }
    }

    /// <summary>
    /// The setter keeps the check mark in step with the flag. The check button flips it locally,
    /// with no sound and no onResult call.
    /// </summary>
    public bool IsSelect
    {
        set
        {
            _isSelect = value;
            _goCheckMark.SetActive(_isSelect);
        }
        get
        {
            return _isSelect;
        }
    }

    /// <summary>
    /// The setter stores the state and refreshes the gift buttons immediately.
    /// </summary>
    public EGiftState GiftState
    {
        set
        {
            _giftState = value;
            SwitchToGiftState(_giftState);
        }
        get
        {
            return _giftState;
        }
    }

    /// <summary>
    /// Hides every action button, so a fresh cell shows none until InitLayoutType or GiftState
    /// reveals some.
    /// </summary>
    void Awake()
    {
        _btnSendGift.gameObject.SetActive(false);
        _btnGetGift.gameObject.SetActive(false);

        _btnCheck.gameObject.SetActive(false);

        _btnDelete.gameObject.SetActive(false);
        _btnAdd.gameObject.SetActive(false);
        _btnAgree.gameObject.SetActive(false);
        _btnRefuse.gameObject.SetActive(false);
    }
    
    // Use this for initialization
    void Start()
    {
        // Every listener except the check button funnels into OnClickBtnOption with its own button
        // type.
        _btnSendGift.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Send); });
        _btnGetGift.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Get); });
        _btnCheck.onClick.AddListener(() => { IsSelect = !_isSelect; });
        _btnDelete.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Delete); });
        _btnAdd.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Add); });
        _btnAgree.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Agree); });
        _btnRefuse.onClick.AddListener(() => { OnClickBtnOption(ECellBtnType.Refuse); });

        // The portrait has no Button, so a pointer-click listener on its GameObject opens the
        // profile.
        InputListener.Get(_imgPortrait.gameObject).onPointerClick += OnClickProfile;
    }

    /// <summary>
    /// Hides both gift buttons first, so only the state's button shows. Only the send button's
    /// interactable flag is set here. The get button keeps its current flag, so a claim disabled by
    /// OnFinishGetGift stays disabled.
    /// </summary>
    private void SwitchToGiftState(EGiftState state)
    {
        _btnSendGift.gameObject.SetActive(false);
        _btnGetGift.gameObject.SetActive(false);

        switch (state)
        {
            case EGiftState.GETTING:
                _btnSendGift.gameObject.SetActive(false);
                _btnGetGift.gameObject.SetActive(true);
                break;
            case EGiftState.SENDING:
                _btnSendGift.gameObject.SetActive(true);
                _btnSendGift.interactable = true;
                _btnGetGift.gameObject.SetActive(false);
                break;
            case EGiftState.SENDED:
                _btnSendGift.gameObject.SetActive(true);
                _btnSendGift.interactable = false;
                _btnGetGift.gameObject.SetActive(false);
                break;
            case EGiftState.SEND_DIABLE:
                _btnSendGift.gameObject.SetActive(true);
                _btnSendGift.interactable = false;

                _btnGetGift.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// The portrait changes only when icon is non-empty; otherwise the previous sprite stays. An
    /// icon that fails to load falls back to the default portrait.
    /// </summary>
    public void Init(Friend friend, ECellLayoutType type)
    {
        friendInfo = friend;

        if (!String.IsNullOrEmpty(friend.icon))
        {
            _imgPortrait.sprite = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(friend.icon, true, true) ?? MonoSingleton<UserPortraitManager>.instance.defaultPortrait;
        }
        
        _txtLevel.text = friend.level.ToString();
        _txtName.text = friend.name;
        // Negative duel points display as 0. For example, -5 shows "0", while 120 shows "120".
        _txtDuelPoint.text = (friend.duelPoint < 0) ? "0" : friend.duelPoint.ToString();

        // The background key is this prefix plus the arena index, so arena 3 looks up
        // "pve_theme3". The raw duelPoint, including negative values, picks the arena.
        string spItemBgKey = "pve_theme";
        int theme = PVPDataManager.instance.GetArenaByDuelPoint(friend.duelPoint);
        _imgBg.sprite = spSetThemeItemBg[spItemBgKey + theme];

        InitLayoutType(type);
    }

    /// <summary>
    /// Resets every action button to hidden, then shows the layout's set. Gift shows both send and
    /// get together, unlike GiftState, which shows only one of them.
    /// </summary>
    public void InitLayoutType(ECellLayoutType type)
    {
        _btnSendGift.gameObject.SetActive(false);
        _btnGetGift.gameObject.SetActive(false);

        _btnCheck.gameObject.SetActive(false);

        _btnDelete.gameObject.SetActive(false);
        _btnAdd.gameObject.SetActive(false);
        _btnAgree.gameObject.SetActive(false);
        _btnRefuse.gameObject.SetActive(false);

        switch(type)
        {
            case ECellLayoutType.None:
                break;
            case ECellLayoutType.Gift:
                _btnSendGift.gameObject.SetActive(true);
                _btnGetGift.gameObject.SetActive(true);
                break;
            case ECellLayoutType.DelectFriend:
                _btnDelete.gameObject.SetActive(true);
                break;
            case ECellLayoutType.SelectCheck:
                _btnCheck.gameObject.SetActive(true);
                break;
            case ECellLayoutType.AddFriend:
                _btnAdd.gameObject.SetActive(true);
                break;
            case ECellLayoutType.Notify:
                _btnAgree.gameObject.SetActive(true);
                _btnRefuse.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Lets other code trigger a row action as if its button were clicked, including the click
    /// sound and the limit checks.
    /// </summary>
    public void ExecuteBtnOption(ECellBtnType type)
    {
        OnClickBtnOption(type);
    }

    private void OnClickBtnOption(ECellBtnType type)
    {
        // The sound plays before any check, so even a rejected click is heard.
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);

        switch (type)
        {
            case ECellBtnType.None:
                break;
            case ECellBtnType.Send:
                // The counters are shared on the list panel. For example, with a maximum of 10 and
                // a current count of 10, the click only shows the limit hint and nothing is sent.
                if (UIPanelFriendList.CUR_SENDGIFT_COUNT >= UIPanelFriendList.MAX_SENDGIFT_COUNT)
                {
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_SENDENERGY_LIMIT"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
                    return;
                }


                // The handler is subscribed right after the coroutine starts and removes itself
                // when it fires, so each request gets one callback on this cell.
                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunSendGift(friendInfo.internalId));
                MonoSingleton<FriendManager>.instance.onFinishSendGift += OnFinishSendGift;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                break;
            case ECellBtnType.Get:
                if (UIPanelFriendList.CUR_RECEIVEGIFT_COUNT >= UIPanelFriendList.MAX_RECEIVEGIFT_COUNT)
                {
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_GETENERGY_LIMIT"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
                    return;
                }

                // A claim is also refused while energy is full, after the receive limit has been
                // checked.
                if (MonoSingleton<EnergyManager>.instance.GetIsEnergyFull())
                {
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ENERGYISFULL"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
                    return;
                }

                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetGift(friendInfo.internalId));
                MonoSingleton<FriendManager>.instance.onFinishGetGift += OnFinishGetGift;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                break;
            case ECellBtnType.Check:
                break;
            case ECellBtnType.Delete:
                // Only subscribes and notifies onResult. No request or loading overlay starts
                // here; the handler just waits for the delete-finished event.
                MonoSingleton<FriendManager>.instance.onFinishDeleteFriend += OnFinishDeleteFriend;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                break;
            case ECellBtnType.Add:
                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunAddFriend(friendInfo.internalId));
                MonoSingleton<FriendManager>.instance.onFinishAddFriend += OnFinishAddFriend;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                break;
            case ECellBtnType.Agree:
                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunAgreeRequest(friendInfo.internalId));
                MonoSingleton<FriendManager>.instance.onFinishAgree += OnFinishAgreeRequest;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                break;
            case ECellBtnType.Refuse:
                MonoSingleton<FriendManager>.instance.StartCoroutine(MonoSingleton<FriendManager>.instance.RunRefuseRequest(friendInfo.internalId));
                MonoSingleton<FriendManager>.instance.onFinishRefuse += OnFinishRefuseRequest;
                if (onResult != null)
                {
                    onResult(this, type);
                }
                MonoSingleton<LoadingManager>.instance.ShowLoading();
                MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
                break;
        }
    }

    /// <summary>
    /// Places the clone at the start position and waits for end of frame before activating it. It
    /// then puts all its renderers in the "PVE" sorting layer at order 1 and tweens it over one
    /// second to the energy panel of "UIFixedPlayerInfo"; OnGemBuyVFXEnd receives the clone when
    /// the tween ends.
    /// </summary>
    private IEnumerator GemAddEnergyVFX(GameObject go, Vector3 startPosition)
    {
        go.transform.position = startPosition;
        yield return new WaitForEndOfFrame();

        go.SetActive(true);
        Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
        foreach (var render in aryRenderer)
        {
            render.sortingLayerName = "PVE";
            render.sortingOrder = 1;
        }

        Vector3 endPosition = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").EnergyPanel.transform.position;
        var ltdec = LeanTween.move(go, endPosition, 1f).setOnComplete(OnGemBuyVFXEnd, go);
    }

    /// <summary>
    /// Destroys the effect 0.2 seconds after its tween completes.
    /// </summary>
    void OnGemBuyVFXEnd(object go)
    {
        Destroy((GameObject)go, 0.2f);
    }

    /// <summary>
    /// Removes itself from the shared event and hides the loading overlay. The send button is
    /// disabled only on ErrorCode.None; on other codes it stays clickable.
    /// </summary>
    void OnFinishSendGift(Dobble.Net.ErrorCode errorCode, int sendCount, int ReceiveCount, string ID)
    {
        MonoSingleton<FriendManager>.instance.onFinishSendGift -= OnFinishSendGift;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Dobble.Net.ErrorCode.None)
        {
            _btnSendGift.interactable = false;
        }
    }

    /// <summary>
    /// On success, disables the get button and spawns the energy effect. On an error, only the
    /// overlay is hidden.
    /// </summary>
    void OnFinishGetGift(Dobble.Net.ErrorCode errorCode, int sendCount, int ReceiveCount, string ID)
    {
        MonoSingleton<FriendManager>.instance.onFinishGetGift -= OnFinishGetGift;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Dobble.Net.ErrorCode.None)
        {
            _btnGetGift.interactable = false;

            GameObject go = Instantiate(_energyAddVFX);
            go.name = "EnergyVFX";
            // The clone is parented to the UI root rather than to this row, so its position is set
            // in that space. It starts inactive until the coroutine places it.
            go.transform.SetParent(MonoSingleton<UIManager>.instance.uiManagerRoot.transform);
            go.transform.localScale = Vector3.one;
            go.SetActive(false);
            StartCoroutine(GemAddEnergyVFX(go, _btnGetGift.transform.position));
        }
    }

    /// <summary>
    /// Only unsubscribes; it changes no buttons and leaves the loading overlay as it is.
    /// </summary>
    void OnFinishDeleteFriend(Dobble.Net.ErrorCode errorCode, string id)
    {
        MonoSingleton<FriendManager>.instance.onFinishDeleteFriend -= OnFinishDeleteFriend;
    }

    /// <summary>
    /// Success shows a confirmation and disables the add button. Each listed error code maps to its
    /// own hint. Any other code shows nothing, but the overlay is still hidden.
    /// </summary>
    void OnFinishAddFriend(Dobble.Net.ErrorCode errorCode, string id)
    {
        MonoSingleton<FriendManager>.instance.onFinishAddFriend -= OnFinishAddFriend;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Dobble.Net.ErrorCode.None)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_NOTIFICATION2"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
            _btnAdd.interactable = false;
        }
        else if (errorCode == Dobble.Net.ErrorCode.SendRequestFriendAlreadyExit)
        {
             MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR3"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.SentRequsetFriendToOwn)
        {
             MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR4"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.AlreadyRequestMakeFriend)
        {
             MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_DELETEERROR5"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.SentRequestFriendAmountExceed)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDS_ADDFRIEND_LIMITERROR"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.FriendListIsFull)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDLISTFULL"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.ThisPlayerFriendIsFull)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDLISTFULL_2"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
    }

    /// <summary>
    /// Only the two list-full codes show a hint; success and other codes just hide the overlay.
    /// </summary>
    void OnFinishAgreeRequest(Dobble.Net.ErrorCode errorCode, string PlayfabID)
    {
        MonoSingleton<FriendManager>.instance.onFinishAgree -= OnFinishAgreeRequest;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        if (errorCode == Dobble.Net.ErrorCode.FriendListIsFull)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDLISTFULL"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
        else if (errorCode == Dobble.Net.ErrorCode.ThisPlayerFriendIsFull)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_FRIENDLISTFULL_2"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
        }
    }

    /// <summary>
    /// Hides the overlay whatever the result, with no change to the row.
    /// </summary>
    void OnFinishRefuseRequest(Dobble.Net.ErrorCode errorCode, string PlayfabID)
    {
        MonoSingleton<FriendManager>.instance.onFinishRefuse -= OnFinishRefuseRequest;
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// Opens the profile dialog and fills it with this row's friend, as set by Init.
    /// </summary>
    private void OnClickProfile(object obj, PointerEventData eventdata)
    {
        UIDialogProfile dialog = (UIDialogProfile)MonoSingleton<UIManager>.instance.Open(DIALOG_PLAYER_PROFILE, null);
        dialog.Init(friendInfo);
    }
}
