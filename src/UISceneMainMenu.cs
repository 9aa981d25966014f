/*
 * Drives the game's main menu screen. Its buttons are wired to handlers that open other screens
 * through UIManager, check player level, network state and downloaded resource tags first, and log
 * each navigation to analytics. Every activation reopens the player info bar, subscribes to
 * battle-result, gift-record and gold-rush box events, rebuilds the badges and tip images, may
 * offer the daily login reward and spawns the large character; deactivation unsubscribes and
 * destroys it. At most once per ten minutes of server time, activation also starts background
 * refreshes whose replies set UIHintController hints and tip images, and a counter makes the
 * friend tip wait for three of those replies. Update flashes one random unlocked button every four
 * to six seconds, and cross-promo popup events are translated into the game's own screen logging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AsmodeeDigital.CrossPromo.Plugin.View;
using AsmodeeDigital.CrossPromo.Plugin.Tracker;
using Dobble;
using Dobble.Net;

/// <summary>
/// Unity calls Awake once, OnEnable on every activation, and Start once after the first OnEnable.
/// Listeners added in Awake and Start are therefore registered a single time, while the work in
/// OnEnable and OnDisable repeats each time the menu is shown or hidden.
/// </summary>
public class UISceneMainMenu : UIBase
{
    [SerializeField] private RectTransform _rtfBackground;
    [SerializeField] private RectTransform _imgBackground;
    [SerializeField] private RectTransform _rtfTop;
    [SerializeField] private RectTransform _rtfCenter;
    [SerializeField] private Button _btnDailyMission;
    [SerializeField] private Button _btnDuel;
    [SerializeField] private Button _btnAdventure;
    [SerializeField] private Button _btnCollections;
    /// <summary>
    /// Text inside the collection badge. InitAvailableLevelUpCount toggles its parent object, so
    /// the parent is the visible badge and this only holds the number.
    /// </summary>
    [SerializeField] private Text _collectionNotificateNum;
    [SerializeField] private Button _btnShop;
    [SerializeField] private UIControlPromotionBtn _shopPromotion;
    [SerializeField] private Text _shopNotificateNum;
    [SerializeField] private RectTransform _rtfBottom;
    [SerializeField] private Button _btnAchievment;
    [SerializeField] private Button _btnMail;
    [SerializeField] private Button _btnSettings;
    [SerializeField] private Button _btnDailySolo;
    [SerializeField] private Button _btnCredits;
    [SerializeField] private Button _btnFreeGems;
    [SerializeField] private Button _btnFriend;
    [SerializeField] private Button _btnMoreGame;
    [SerializeField] private GameObject _imgDuelTip;
    [SerializeField] private GameObject _imgEventTip;
    [SerializeField] private GameObject _imgFriendTip;
    [SerializeField] private GameObject _imgDailyMissionTip;
    [SerializeField] private GameObject _BigDobble;
    [SerializeField] private GameObject _BigDobbleContainer;
    [SerializeField] UISceneMainMenuBgClick _uiSceneMainMenuBgClick;

    /// <summary>
    /// Update picks flash indices 0 to 4. Index 0 is a candidate only while the challenge is
    /// unlocked and index 2 only while the event is unlocked, so the array needs at least five
    /// entries.
    /// </summary>
    [SerializeField]
    Animator[] buttonFlashAnimators;

    Rect _rectLogout = new Rect();

    GameObject dobbleCharacter;

    UIBigDobbleController uiBigDobbleController;

    /// <summary>
    /// InitButtonState sets these one frame after each activation, from the player's level against
    /// config thresholds. Until then they keep their previous values (false on the first show), so
    /// Update may include options 0 and 2 in that first frame.
    /// </summary>
    bool isChallengeLocked;
    bool isEventLocked;
    /// <summary>
    /// Gate for the shop button. OnEnable sets it true and a successful OnClickShop sets it false,
    /// so the shop opens at most once per activation of this menu.
    /// </summary>
    private bool isEnableClick;
    /// <summary>
    /// Mail and gold-rush replies accumulate into these flags, and InitUIPrompt resets them to
    /// false. The event and friend tip images are set from them as the replies arrive.
    /// </summary>
    private bool isHaveEventTip = false;
    private bool isHaveFriendTip = false;
    /// <summary>
    /// Counts friend-related replies: one from each successful gift mail refresh, one from each
    /// successful normal mail refresh, and one from each gift-record event. StartInitFriendTip
    /// waits for 3, and InitUIPrompt resets it to 0 on every activation.
    /// </summary>
    private byte friendTipStateIndex = 0;
    private byte eventTipStateIndex = 0;

    /// <summary>
    /// OnFinishGetGiftRecords sets this when today's received-gift count has reached the friend
    /// list maximum. While it is true, unpicked gift mails do not raise the friend gift hint.
    /// </summary>
    private bool isExceedMaxCount;

    /// <summary>
    /// Server time in seconds of the last background sync. Starting at 0 makes the first
    /// InitUIPrompt always sync, because any real server stamp minus 0 exceeds the interval.
    /// </summary>
    private long startSyncSecondStamp = 0;
    /// <summary>
    /// Minimum gap between syncs is 10 * 60 = 600 seconds. Example: after a sync at stamp 5000, an
    /// activation at 5500 (gap 500) does not sync, and one at 5600 (gap 600) does.
    /// </summary>
    private long INTERVER_SECOND = 10 * 60;

    void Awake()
    {
        Debugger.Log("Awake MainMenu");
        _rectLogout.Set(0, 0, Screen.width * 0.2f, Screen.height * 0.05f);

        // Listeners are added here rather than in OnEnable because Awake runs once. Adding them on
        // every activation would make one click call a handler several times.
        _btnDailyMission.onClick.AddListener(OnClickDailyMission);
        _btnDuel.onClick.AddListener(OnClickDuel);
        _btnAdventure.onClick.AddListener(OnClickAdventure);
        _btnCollections.onClick.AddListener(OnClickCollections);
        _btnShop.onClick.AddListener(OnClickShop);
        _btnAchievment.onClick.AddListener(OnClickAchievment);
        _btnMail.onClick.AddListener(OnClickMail);
        _btnSettings.onClick.AddListener(OnClickSettings);
        _btnDailySolo.onClick.AddListener(OnClickDailySolo);
        _btnFreeGems.onClick.AddListener(OnClickFreeGems);
        _btnFriend.onClick.AddListener(onClickFriends);
        _btnMoreGame.onClick.AddListener(onClickMoreGame);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Opens the shared player info bar every time the menu becomes active.
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo", null);
        // Each += here is paired with a -= in OnDisable. Without that pairing, every re-activation
        // would add another handler, and a hidden menu would still react to replies.
        MonoSingleton<PVPProxyManager>.instance.onFinishGetBattleResult += OnFinishGetBattleResult;
        MonoSingleton<FriendManager>.instance.onFinishGetgiftRecord += OnFinishGetGiftRecords;
        MonoSingleton<GoldRushEventController>.instance.onFinishGetBoxState += OnFinishGetBoxState;
        // Badges and tips are rebuilt from current data on each activation, since other screens
        // may have changed level-ups, hints or shop counts while the menu was inactive.
        InitAvailableLevelUpCount();
        isEnableClick = true;

        InitUIPrompt();

        _shopPromotion.InitPromotionInfo();
        InitShopNotification();

        MonoSingleton<EnergyManager>.instance.UpdateLocalEnergyEndTime();

        // The daily reward counts as claimed while its next timestamp is still ahead of server
        // time (both in milliseconds), so !active means a new reward is due.
        bool active = UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp > TimeManager.instance.serverStampMilliseconds;
        int completeTutorialId = GameConfig.GetValue<int>("daily_reward_active_after_tutorial_id");
        bool tutorialStatus = TutorialProgressRecorder.IsTutorialCompleted(completeTutorialId);

        //If already can login and complete training tutorial then show daily login reward 
        if (!active && tutorialStatus)
        {
            // Start uses the opposite value of the same test when it decides whether to show the
            // shop prompt.
            MonoSingleton<UIManager>.instance.Open("UIDialogLoginReward", null);
            // Sets the tournament controller's free-box check flag to 1 in PlayerPrefs, under the
            // key that class defines.
            PlayerPrefs.SetInt(TournamentController.beginCheckFreeBoxKey, 1);
            //Retrieve if havent got shop data (for notification badge)
            if(!PlayerPrefs.HasKey("ShopActivityDisplayForFirstLogin"))
            {
                // The key is written right after the fetch starts, so shop activity is retrieved
                // only on the first due reward for this device's preferences. Start writes the
                // same key when it shows the shop prompt, which also suppresses this fetch.
                StartCoroutine(RetrieveActivity());
                PlayerPrefs.SetString("ShopActivityDisplayForFirstLogin", "true");
            }
        }

        // Runs as a coroutine because InitButtonState waits until the end of the frame before
        // reading levels and fading the button.
        StartCoroutine(InitButtonState());

        //Add big dobble to scene
        if (_BigDobble != null)
        {
            // A fresh copy of the character prefab is made on each activation and destroyed in
            // OnDisable, so only one exists at a time.
            dobbleCharacter = Instantiate(_BigDobble);

            dobbleCharacter.transform.SetParent(_BigDobbleContainer.transform);
            dobbleCharacter.transform.localPosition = Vector3.zero;

            RectTransform bigDobbleContainer = _BigDobbleContainer.GetComponent<RectTransform>();
            // The container's scale and position are overwritten with fixed values on every
            // activation, replacing whatever the scene set on it.
            bigDobbleContainer.localScale = new Vector3(150, 150, 1);
            bigDobbleContainer.localPosition = new Vector3(120, -278, 0);

            uiBigDobbleController = dobbleCharacter.GetComponent<UIBigDobbleController>();
            // The background click handler receives the controller even when GetComponent found
            // none, in which case bigDobble is null.
            _uiSceneMainMenuBgClick.bigDobble = uiBigDobbleController;

            if (uiBigDobbleController != null)
            {
                uiBigDobbleController.AlwaysAwake(true);
            }
        }

        // Forces a full garbage collection at the end of every activation, after the previous
        // character was destroyed in OnDisable and a new one was created.
        GC.Collect();
    }

    private IEnumerator RetrieveActivity()
    {
        // Waits for the shop activity download to finish before starting the reset, so the reset
        // runs on the retrieved data.
        yield return StartCoroutine(ShopDataManager.instance.RetrieveShopActivity());
        StartCoroutine(MonoSingleton<ShopDataManager>.instance.ResetActivityData());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        MonoSingleton<PVPProxyManager>.instance.onFinishGetBattleResult -= OnFinishGetBattleResult;
        MonoSingleton<FriendManager>.instance.onFinishGetgiftRecord -= OnFinishGetGiftRecords;
        MonoSingleton<GoldRushEventController>.instance.onFinishGetBoxState -= OnFinishGetBoxState;

        // The character exists only when the prefab was set, hence the null check.
        if (dobbleCharacter != null)
        {
            Destroy(dobbleCharacter);
        }
    }

    /// <summary>
    /// Back-key handler. It asks for confirmation and quits the application only when the first
    /// option is chosen; the other option just closes the box.
    /// </summary>
    protected override void OnEscape()
    {
        MessageBox.Show(LocalizationManager.Get("LOC_SYSTEM_MSG_INFO_TITLE"),
                        LocalizationManager.Get("LOC_BACK_BUTTON_QUIT_CONFIRM"),
                        MessageBox.Type.OK_CANCEL,
                        LocalizationManager.Get("LOC_OK"),
                        LocalizationManager.Get("LOC_CANCEL")).onResult = 
            (MessageBox mb, MBButton btnId) => {
                if (btnId == MBButton.Option1)
                {
                    Application.Quit();
                }
            };
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        // Marks the main menu as the top screen type each time it opens; Resume does the same when
        // the menu returns to the top.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
    }

    public override void Close()
    {
        base.Close();
    }

    public override void ScenePaused()
    {
        base.ScenePaused();
        // While another scene is pushed over the menu it is hidden, and SceneResume shows it again
        // instead of reopening it.
        Hide();
    }

    public override void SceneResume()
    {
        base.SceneResume();
        Show();
    }

    public override void Resume()
    {
        base.Resume();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        // Dispatches the event that HintUpdate listens to (registered in Start), so returning to
        // the menu refreshes the four tip images.
        EventDispatcher.Instance.DispatchEvent("MainMenuHintUpdate", null);
    }

    void OnGUI()
    {
        if (!Debugger.ShowDebug)
        {
            return;
        }
    }

    IEnumerator InitButtonState()
    {
        // Runs at the end of the frame in which the menu was activated.
        yield return new WaitForEndOfFrame();
        // A feature is locked while the player's level is below its configured unlock level. With
        // a threshold of 5, level 4 is locked and level 5 is not.
        isChallengeLocked = UserProfile.current.gameInfo.level < GameConfig.GetValue<int>("challenge_unlock_at_player_level");
        isEventLocked = UserProfile.current.gameInfo.level < GameConfig.GetValue<int>("event_unlock_at_player_level");

        // A locked challenge fades the adventure button to 60% opacity over 0.25 seconds. The
        // button stays clickable, so OnClickAdventure can show the lock message.
        LeanTween.alphaCanvas(_btnAdventure.GetComponent<CanvasGroup>(), isChallengeLocked ? 0.6f : 1.0f, 0.25f);

        // Turns off every flash animator; Update reactivates only the one it picks.
        for (int i = 0; i < buttonFlashAnimators.Length; i++)
        {
            buttonFlashAnimators[i].gameObject.SetActive(false);
        }
    }

    IEnumerator TriggerAddUserNameTutorial()
    {
        // Waits frame by frame until the login reward dialog is closed and GameManager reports no
        // pending prompt (promptIndex -1), so the name window does not open on top of them.
        while (MonoSingleton<UIManager>.instance.IsOpen("UIDialogLoginReward") ||
            MonoSingleton<GameManager>.instance.promptIndex != -1)
        {
            yield return null;
        }
        Debugger.Log("[Tutorial][@@@@@@@Trigger changename]");
        // Only players who have no user name and at least 100 duel points are asked.
        if (string.IsNullOrEmpty(MonoSingleton<LoginManager>.instance.accountInfo.userName) &&
            UserProfile.current.gameInfo.duelpoint >= 100)
        {
            // 50 is the fallback value; TryGetValue replaces it when the config key exists.
            int gemreward = 50;
            GameConfig.TryGetValue<int>("gem_reward_for_setting_username", ref gemreward);
            UIDialogEditPlayerInfo.ShowNameInputWindow("LOC_FORCECHANGENAME");
            // Each line fetches the same dialog component again. Together they refresh its layout,
            // hide its close button and attach the gem amount as the reward.
            MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogEditPlayerInfo>("UIDialogEditPlayerInfo").RefreshLayout(true);
            MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogEditPlayerInfo>("UIDialogEditPlayerInfo").closeButtonVisible = false;
            MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogEditPlayerInfo>("UIDialogEditPlayerInfo").SetReward(true, gemreward);
            // Polls every frame until the player closes the edit window.
            while (MonoSingleton<UIManager>.instance.IsOpen("UIDialogEditPlayerInfo"))
            {
                yield return null;
            }

            // The reward dialog opens first, and then the loading overlay goes up while the gem
            // grant request runs.
            UIDialogGetReward dialog = (UIDialogGetReward)MonoSingleton<UIManager>.instance.Open("UIDialogGetReward", null);
            var context = string.Format("{0} {1}", MonoSingleton<LoginManager>.instance.accountInfo.userName, string.Format(LocalizationManager.Get("LOC_GETGEMS"), gemreward));
            dialog.SetContent(context);

            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
            // The request runs as a coroutine hosted on PVPProxyManager, so deactivating this menu
            // does not stop it. The callback only hides the loading overlay and logs.
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetGem(gemreward, (int s) =>
            {
                MonoSingleton<LoadingManager>.instance.HideLoading();
                Debugger.Log("<color=green>get gem reward success</color>");
            }));
        }
    }

    /// <summary>
    /// Handler for the "MainMenuHintUpdate" event. It resets the four tip images from
    /// UIHintController's aggregated states, as InitUIPrompt does.
    /// </summary>
    private void HintUpdate(EventBase eb)
    {
        _imgDuelTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Arena));
        _imgEventTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Event));
        _imgFriendTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Friend));
        _imgDailyMissionTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.DailyMission));

    }

    private void InitUIPrompt()
    {
        // These are reset before any sync starts, because the replies only set flags and increment
        // the counters.
        isHaveEventTip = false;
        isHaveFriendTip = false;
        friendTipStateIndex = 0;
        eventTipStateIndex = 0;
        _imgDuelTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Arena));
        _imgEventTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Event));
        _imgFriendTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Friend));
        _imgDailyMissionTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.DailyMission));

        

        // Example: with server time at 10,000 s and the last sync at 9,700 s, the gap is 300 <
        // 600, so no sync starts and the tips reflect only the cached hint state.
        if (TimeManager.instance.serverStampSeconds - startSyncSecondStamp >= INTERVER_SECOND)
        {
            UnityEngine.Debug.Log("+++++++++++++++++sync status in main+++++++++++++++");
            // The stamp is recorded when the sync starts, not when replies arrive, so the next
            // sync waits a full interval even if requests fail.
            startSyncSecondStamp = TimeManager.instance.serverStampSeconds;
            StartCoroutine(IntervalInitUIPrompt());
        }
    }
   
    /// <summary>
    /// Fires all refresh requests without waiting on any of them, then computes the daily mission
    /// hints from cached status. The yield break means the whole body runs in the coroutine's first
    /// step. Other handlers, such as OnFinishGetBattleResult and OnFinishGetBoxState, process
    /// replies through the manager events subscribed in OnEnable.
    /// </summary>
    private IEnumerator IntervalInitUIPrompt()
    {
        //judge battle result
        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetBattleResult());

        //refresh normal mail
        StartCoroutine(RefreshNormalMailList());

        //refresh goldrush event
        MonoSingleton<GoldRushEventController>.instance.StartGetStatus(true);

        //refresh gift mail
        StartCoroutine(RefreshGiftMailList());

        //judge receive gift from my friend today
        StartCoroutine(MonoSingleton<FriendManager>.instance.RunGetFriendGiftRecord());

        //judge unpicked request and gift mails
        StartCoroutine(StartInitFriendTip());

        //DailyMission
        UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.MissionReward, false);
        // The mission reward hint is cleared first, then turned on if any mission is finished but
        // its reward is not yet taken. Without DMStatusInfos it stays off.
        if (DailyMissonController.instance.DMStatusInfos != null)
        {
            foreach (var kv in DailyMissonController.instance.DMStatusInfos.missions)
            {
                if (kv.Value.isFinished && !kv.Value.isGotReward)
                {
                    UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.MissionReward, true);
                }
            }
        }

        // rewardRecord serves as the index of the next global reward tier, whose threshold is
        // Item1. Example: with thresholds 10, 30 and 60, rewardRecord 1 and progress 35 give 35 >=
        // 30, so the hint turns on. With rewardRecord 3, the count check stops the indexing and
        // the hint stays off.
        UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.GlobalReward, false);
        if (DailyMissonController.instance.DMStatusInfos != null)
        {
            List<Tuple<int, ItemInfo>> rewardsConfig = DailyMissionConfig.GetMissionRewardList(DailyMissonController.instance.DMStatusInfos.arenaID);
            var reachProgress = DailyMissonController.instance.DMStatusInfos.progress;
            if ((DailyMissonController.instance.DMStatusInfos.rewardRecord < rewardsConfig.Count) && reachProgress >= rewardsConfig[DailyMissonController.instance.DMStatusInfos.rewardRecord].Item1)
            {
                UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.GlobalReward, true);
            }
        }
        // The image shows the combined daily mission hint after both flags have been updated.
        _imgDailyMissionTip.gameObject.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.DailyMission));

        yield break;
    }
    /// <summary>
    /// Waits until three friend-related replies have been counted, then scans every cached mail. A
    /// failed refresh does not count, so the loop keeps yielding until three counted replies exist.
    /// </summary>
    private IEnumerator StartInitFriendTip()
    {
        while (friendTipStateIndex < 3)
        {
            yield return null;
        }

        //当前邮件列表中存在未领取的好友赠礼，显示新赠礼提示
        foreach (var mailInfo in UserProfile.current.gameInfo.mailInfos.Values)
        {
            // The gift hint also needs isExceedMaxCount to be false. That flag comes from
            // OnFinishGetGiftRecords, one of the replies the counter waits for.
            if (mailInfo.type == 13 && mailInfo.picked == false && isExceedMaxCount == false)
            {
                UIHintController.instance.SetHint(UIHintController.EFriendHint.FriendGift, true);
                isHaveFriendTip = true;
            }
            //当前邮件列表中存在未处理的好友邀请，显示新邀请提示
            if (mailInfo.type == 10 && mailInfo.picked == false)
            {
                UIHintController.instance.SetHint(UIHintController.EFriendHint.AddFriendRequest, true);
                isHaveFriendTip = true;
            }
        }

        // The image is set from this scan alone, replacing whatever InitUIPrompt set from the hint
        // controller.
        _imgFriendTip.SetActive(isHaveFriendTip);
    }
    /// <summary>
    /// Shows the collection badge with the number of available level-ups, or hides it when that
    /// number is zero or below.
    /// </summary>
    private void InitAvailableLevelUpCount()
    {
        int levelUpNum = MonoSingleton<DobbleDataManager>.instance.GetLevelUpAvailableCount();
        if (levelUpNum > 0)
        {
            // The text's parent is toggled so the badge background hides together with the number.
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(true);
            _collectionNotificateNum.text = levelUpNum.ToString();
        }
        else
        {
            _collectionNotificateNum.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern as the collection badge, using the shop data manager's notification count.
    /// </summary>
    private void InitShopNotification()
    {
        if(ShopDataManager.instance.shopNotificationNum > 0)
        {
            _shopNotificateNum.gameObject.transform.parent.gameObject.SetActive(true);
            _shopNotificateNum.text = ShopDataManager.instance.shopNotificationNum.ToString();
        }
        else
        {
            _shopNotificateNum.gameObject.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns on the duel tip directly without touching UIHintController, so the next HintUpdate or
    /// InitUIPrompt sets it back from the hint state.
    /// </summary>
    public void ForceShowDuelHint()
    { 
        _imgDuelTip.SetActive(true);
    }

    void Start()
    {
        _btnDailyMission.interactable = true;

        // Not logined user dosen't support pvp
        _btnDuel.interactable = UserProfile.current.account.authenticated;
        _btnAdventure.interactable = UserProfile.current.account.authenticated;

        // Same due-reward test as in OnEnable. The shop prompt appears only when the daily reward
        // is already claimed, the tutorial gate is passed and in-app purchasing has finished
        // initialising.
        bool active = UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp > TimeManager.instance.serverStampMilliseconds;
        int completeTutorialId = GameConfig.GetValue<int>("daily_reward_active_after_tutorial_id");
        bool tutorialStatus = TutorialProgressRecorder.IsTutorialCompleted(completeTutorialId);

        if (active && tutorialStatus && MonoSingleton<IAPManager>.instance.isInitializeFinished)
        {
            MonoSingleton<GameManager>.instance.GenerateShopPromptDialog();
            // Writing this key also stops OnEnable from fetching shop activity on a later due
            // reward.
            PlayerPrefs.SetString("ShopActivityDisplayForFirstLogin", "true");
        }

        // Shows pending invite rewards from the login manager's item and box lists.
        if (MonoSingleton<LoginManager>.instance.facebookInviteRewardItems.Count > 0)
        {
            UIDialogFacebookInvitationReward.Show(MonoSingleton<LoginManager>.instance.facebookInviteRewardItems, MonoSingleton<LoginManager>.instance.facebookInviteOpenRewardBoxInfos);
        }

        // Started once per menu lifetime, since Start runs only once.
        StartCoroutine(TriggerAddUserNameTutorial());

		//warm up friend list
		MonoSingleton<FriendManager>.instance.StartCoroutine (MonoSingleton<FriendManager>.instance.CacheFriendList (null));

        // Registered once here; Resume dispatches this event.
        EventDispatcher.Instance.RegistEventListener("MainMenuHintUpdate", HintUpdate);

        // Loops the menu music at full volume.
        AudioManager.Instance.PlayBGM("m_menu", 1f, true, false);
    }

    /// <summary>
    /// Update flashes a button once unscaled time passes this value. Because it starts at 0, the
    /// first Update flashes immediately.
    /// </summary>
    float nextFlashTime;
    /// <summary>
    /// -1 means nothing has flashed yet.
    /// </summary>
    int lastFlashIndex = -1;

    /// <summary>
    /// OnClickDailySolo indexes this with .NET DayOfWeek (0 for Sunday through 6 for Saturday) to
    /// get the daily solo slot id, so it needs seven entries.
    /// </summary>
    int[] DayIDs = new int[] { 6,          // saturday
                               6,          // sunday
                               1,          // monday
                               2,          // tuesday
                               3,          // wednesday
                               4,          // thursday
                               5           // friday
    };

    private void Update()
    {
        // Unscaled time keeps the flash rhythm even when Time.timeScale is changed.
        if (Time.unscaledTime > nextFlashTime)
        {
            // Hides the previously flashed button before the next one is chosen.
            if (lastFlashIndex >= 0)
            {
                buttonFlashAnimators[lastFlashIndex].gameObject.SetActive(false);
            }

            // Options 1, 3 and 4 are always added and 0 and 2 only when unlocked, each with weight
            // 100; then the last flashed index is given weight 0. Example: with both features
            // locked and the last flash on 3, options 1 and 4 keep weight 100 and 3 has weight 0.
            RandomSelector<int> selector = new RandomSelector<int>();
            selector.AddOption(1, 100);
            if (!isChallengeLocked)
            {
                selector.AddOption(0, 100);
            }
            if (!isEventLocked)
            {
                selector.AddOption(2, 100);
            }
            selector.AddOption(3, 100);
            selector.AddOption(4, 100);
            selector.SetOptionWeight(lastFlashIndex, 0);

            lastFlashIndex = selector.RandomSelect();
            buttonFlashAnimators[lastFlashIndex].SetTrigger("Flash");
            buttonFlashAnimators[lastFlashIndex].gameObject.SetActive(true);
            // The next flash comes after a random float between 4 and 6 seconds.
            nextFlashTime = Time.unscaledTime + UnityEngine.Random.Range(4f, 6f);

        }
    }

    void OnClickAddGold()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        Debugger.Log("OnClickAddGold");
    }

    void OnClickAddGem()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        Debugger.Log("OnClickAddGem");
    }

    void OnClickAddEnergy()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        MonoSingleton<UIManager>.instance.Open("UIDialogBuyEnergy", null);
        Debugger.Log("OnClickAddEnergy");
    }

    void OnClickStory()
    {
        Debugger.Log("OnClickStory");
        MonoSingleton<UIManager>.instance.Open("UISceneStory", null);
    }

    void OnClickDuel()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        Debugger.Log("OnClickDuel");

        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();

        // When offline, the handler starts the network check and stops; the player has to click
        // again once online.
        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }

        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }
        // All five tagged resource groups must be loaded. Otherwise the download dialog opens and
        // the click ends, so a later click enters the arena.
        List<string> resourceTags = new List<string>() { "pvethemebg", "pvethemetitle", "pvpkeyrewardhelp", "pvpthemebanner", "Post1015" };
        if(!MonoSingleton<ResourceManager>.instance.IsTagedFileLoaded(resourceTags))
        {            
            UIDialogDownloadProgress dialog =
            (UIDialogDownloadProgress)MonoSingleton<UIManager>.instance.Open("UIDialogDownloadProgress", null);
            dialog.GetResourceFilesWithTags(resourceTags);
            return;
        }

        // When the pref is 1 and dobbleInfos is empty, a single entry keyed "Dobble_1" is added to
        // the local profile before the tournament opens.
        if (UnityEngine.PlayerPrefs.HasKey("isSkipRewardBack") && PlayerPrefs.GetInt("isSkipRewardBack") == 1)
        {
            if(UserProfile.current.gameInfo.dobbleInfos.Count == 0)
            {
                UserProfile.current.gameInfo.dobbleInfos.Add("Dobble_1", new DobbleInfo("Dobble_1", 1));
            }
        }

        PVEDataManager.instance.LoadXml();

		TournamentController.isFinishGetPVPBattleResult = false;
        MonoSingleton<UIManager>.instance.Open("UISceneTournament", null);

        // Switches the top screen type to ARENA and logs the navigation from the main menu to the
        // arena.
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void OnClickAdventure()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        // Checks the challenge lock and shows the localized lock message centred.
        if (isChallengeLocked)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(
                LocalizationManager.Get("LOC_TUTORIAL_LOCKMSG_DUEL"),
                1f, 
                1, 
                GlobalUIHint.EHintTextPos.CENTER, 
                0.3f, 
                0.5f,
                false
            );
            return;
        }

        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }

        Debugger.Log("OnClickEvents");
        // Static flag read by the event scene; it is set before the scene opens.
        UISceneEvent.isFromMainMenu = true;
        MonoSingleton<UIManager>.instance.Open("UISceneEvent", null);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.ADVENTURES, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void OnClickCollections()
    {
        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();

        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        Debugger.Log("OnClickCollections");
        MonoSingleton<UIManager>.instance.Open("UISceneCollection", null);

        // The collection scene's fields are set after Open, and each line looks up the component
        // again by name.
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").isFromMainmenu = true;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.COLLECTION_DOBBLE, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);

        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection").PanelType = UISceneCollection.EPanel.DOBBLE;
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelPower.gameObject.SetActive(false);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.gameObject.SetActive(true);
        MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.GenerateDobbleCards(UISceneCollection.EDobbleSettingType.Attacker, false);
        // With a quick defense equipped, the list scrolls to the card of the first equipped entry.
        // If the id is unknown, TryGetValue leaves the property null, so MoveToDobbleCardLine gets
        // null, the same as having nothing equipped.
        if (MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped.Count > 0)//quick defense is equipped
        {
            DobbleInBattleSet quickDefenseEquiped = MonoSingleton<DobbleInBattle>.instance.dobbleInBattleEquiped[0];
            DobbleCharacterProperty quickDefenseCharacterProperty;
            MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(quickDefenseEquiped.dobbleID, out quickDefenseCharacterProperty);
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.MoveToDobbleCardLine(quickDefenseCharacterProperty);

        }
        else
        {
            MonoSingleton<UIManager>.instance.GetUIComponent<UISceneCollection>("UISceneCollection")._panelDobble.MoveToDobbleCardLine(null);
        }
    }

    void OnClickShop()
    {
        // Blocks repeat shop opens until the next activation.
        if (!isEnableClick)
        {
            return;
        }

        // Offline is checked before the gate closes, so an offline click leaves the shop button
        // usable.
        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            StartCoroutine(MonoSingleton<NetworkManager>.instance.OfflineCheck());
            return;
        }

        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        MonoSingleton<UIManager>.instance.Open("UISceneShop", null);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
        // Logs a shop-start event with a session id taken for "ShopStart" and the source
        // "shop_button".
        MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "shop_button", "not_available");

        Debugger.Log("OnClickShop");
        isEnableClick = false;
    }

    void OnClickAchievment()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        Debugger.Log("OnClickAchievment");
    }

    void OnClickMail()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        Debugger.Log("OnClickMail");
    }

    void OnClickSettings()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        Debugger.Log("OnClickSettings");
        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();
        // The settings button opens the dialog named "UIDialogResetProgress".
        MonoSingleton<UIManager>.instance.Open("UIDialogResetProgress", null);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.SETTING, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void OnClickDailySolo()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        // Checks the event lock and shows its message with the same hint parameters as the
        // adventure lock.
        if (isEventLocked)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_TUTORIAL_LOCKMSG_EVENT"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
            return;
        }

        // Until tutorial 1004 is completed, this button leads to the event scene instead of daily
        // solo.
        if (!TutorialProgressRecorder.IsTutorialCompleted(1004))
        {
            Debugger.Log("OnClickEvents");
            // Deactivating the menu runs OnDisable, which unsubscribes the manager events and
            // destroys the character.
            gameObject.SetActive(false);
            UISceneEvent.isFromMainMenu = true;
            MonoSingleton<UIManager>.instance.Open("UISceneEvent", null);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.ADVENTURES, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
        }
        else
        {
            gameObject.SetActive(false);

            Debugger.Log("OnClickDailySolo");

            UISceneEventDailySolo.isFromMainMenu = true;
            // Picks the daily solo slot from server time; once the time of day is past the
            // configured refresh time, the next day's slot is used. Example: DayOfWeek 2 at 15:00
            // with refresh "10:00:00" gives (2 + 1) % 7 = 3 and slot DayIDs[3] = 2. DayOfWeek 6
            // past the refresh wraps to 0 and gives slot 6.
            DateTime dt = TimeUtility.ToDateTimeUTC(TimeManager.instance.serverStampSeconds);
            int dayOfWeek = (int)dt.DayOfWeek;
            TimeSpan tsConfig = new TimeSpan();
            // If the config string fails to parse, TryParse leaves tsConfig at zero, so any time
            // after midnight counts as past the refresh.
            TimeSpan.TryParse(GameConfig.GetValue<string>("daily_solo_refresh_time"), out tsConfig);
            if (dt.TimeOfDay > tsConfig)
            {
                dayOfWeek = (dayOfWeek + 1) % DayIDs.Length;
            }
            MonoSingleton<DailySoloEventController>.instance.dailySoloTimeSlot = DayIDs[dayOfWeek];
            MonoSingleton<UIManager>.instance.Open("UISceneEventDailySolo", null);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT_DAILYSOLO;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.EVENT_DAILYSOLO, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
        }
    }

    void OnClickDailyMission()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        // The dialog is opened before InitStatus is called on the controller.
        MonoSingleton<UIManager>.instance.Open("UIDialogdailyMissions", null);
        DailyMissonController.instance.InitStatus();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_QUEST;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.DAILY_QUEST, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void OnClickFreeGems()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();
        
        MonoSingleton<UIManager>.instance.Open("UISceneDailyGift", null);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.GIFT_REWARD_PAGE, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void onClickFriends()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);

        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();

        //friend scene need this resource to show more visual effect and this pic is so big
        List<string> resourceTags = new List<string>() { "pvethemebg" };
        // When "pvethemebg" is missing, the download dialog opens and the click ends; the friend
        // scene opens on a later click.
        if (!MonoSingleton<ResourceManager>.instance.IsTagedFileLoaded(resourceTags))
        {
            UIDialogDownloadProgress dialog =
            (UIDialogDownloadProgress)MonoSingleton<UIManager>.instance.Open("UIDialogDownloadProgress", null);
            dialog.GetResourceFilesWithTags(resourceTags);
            return;
        }

        MonoSingleton<UIManager>.instance.Open("UISceneFriend", null);
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.FRIEND, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
    }

    void onClickMoreGame()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
        MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();

        // Make sure every crosspromo view is attached with a custom script
        UICrossPromoMoreGamesPopupAdapter morePopup = CrossPromoView.Instance.ui.MoreGamesPopup.GetComponent<UICrossPromoMoreGamesPopupAdapter>();
        if (morePopup == null)
            morePopup = CrossPromoView.Instance.ui.MoreGamesPopup.gameObject.AddComponent<UICrossPromoMoreGamesPopupAdapter>();
        UICrossPromoGameDetailsPopupAdapter gameDetailsPopup = CrossPromoView.Instance.ui.GameDetailsPopup.GetComponent<UICrossPromoGameDetailsPopupAdapter>();
        if (gameDetailsPopup == null)
            gameDetailsPopup = CrossPromoView.Instance.ui.GameDetailsPopup.gameObject.AddComponent<UICrossPromoGameDetailsPopupAdapter>();
        UICrossPromoInterstitialPopupAdapter interstitialPopup = CrossPromoView.Instance.ui.InterstitialPopup.GetComponent<UICrossPromoInterstitialPopupAdapter>();
        if (interstitialPopup == null)
            interstitialPopup = CrossPromoView.Instance.ui.InterstitialPopup.gameObject.AddComponent<UICrossPromoInterstitialPopupAdapter>();

        // The assignment replaces any earlier handler on the tracker's static callback, so
        // cross-promo events are logged through OnCrossPromoLogEvent from then on.
        AnalyticsTracker.onLogEvent = OnCrossPromoLogEvent;
        CrossPromoView.Instance.ShowMoreGamesPopup();
    }

    /// <summary>
    /// Translates the cross-promo plugin's popup, context, action and sub-UI values into the game's
    /// analytics enums and logs one screen event. Any value without a branch falls back to
    /// MAIN_MENU for screens and NA for context, action and sub screen.
    /// </summary>
    void OnCrossPromoLogEvent(PopupType current, PopupType previous, ContextType context, ActionType action, SubUiType subType, string productName, bool isDigital, string tileSize, string tilePosition)
    {
        // Example: closing the more games popup, with previous MORE_GAMES and current NONE, logs a
        // move from CROSSPROMO_MORE_GAMES_POPUP to MAIN_MENU.
        AnalyticsLogger.EScreenType from = AnalyticsLogger.EScreenType.MAIN_MENU;
        if(previous == PopupType.NONE)
        {
            from = AnalyticsLogger.EScreenType.MAIN_MENU;
        }
        else if (previous == PopupType.MORE_GAMES)
        {
            from = AnalyticsLogger.EScreenType.CROSSPROMO_MORE_GAMES_POPUP;
        }
        else if (previous == PopupType.INTERSTITIAL)
        {
            from = AnalyticsLogger.EScreenType.CROSSPROMO_INTERSTITIAL_POPUP;
        }
        else if (previous == PopupType.GAME_DETAILS)
        {
            from = AnalyticsLogger.EScreenType.CROSSPROMO_GAME_DETAILS_POPUP;
        }

        AnalyticsLogger.EScreenType to = AnalyticsLogger.EScreenType.MAIN_MENU;
        if (current == PopupType.NONE)
        {
            to = AnalyticsLogger.EScreenType.MAIN_MENU;
        }
        else if (current == PopupType.MORE_GAMES)
        {
            to = AnalyticsLogger.EScreenType.CROSSPROMO_MORE_GAMES_POPUP;
        }
        else if (current == PopupType.INTERSTITIAL)
        {
            to = AnalyticsLogger.EScreenType.CROSSPROMO_INTERSTITIAL_POPUP;
        }
        else if (current == PopupType.GAME_DETAILS)
        {
            to = AnalyticsLogger.EScreenType.CROSSPROMO_GAME_DETAILS_POPUP;
        }

        AnalyticsLogger.EScreenContextType screenContext = AnalyticsLogger.EScreenContextType.NA;
        if(context == ContextType.MORE_GAMES)
        {
            screenContext = AnalyticsLogger.EScreenContextType.CROSSPROMO_MORE_GAMES;
        }
        else if(context == ContextType.INTERSTITIAL)
        {
            screenContext = AnalyticsLogger.EScreenContextType.CROSSPROMO_INTERSTITIAL;
        }

        AnalyticsLogger.ENavActionType navigationAction = AnalyticsLogger.ENavActionType.NA;
        // The plain back action and the game-details back action are both logged as CLICK_BACK,
        // and CLICK_GD_LEARN_MORE becomes CLICK_LEARN_MORE.
        if (action == ActionType.CLICK_BACK)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_BACK;
        }
        else if (action == ActionType.CLICK_GDP_BACK)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_BACK;
        }
        else if (action == ActionType.CLICK_BOARD_GAME)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_BOARD_GAME;
        }
        else if (action == ActionType.CLICK_CLOSE)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_CLOSE;
        }
        else if (action == ActionType.CLICK_FILTER_BOARD)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_FILTER_BOARD;
        }
        else if (action == ActionType.CLICK_FILTER_FAMILY)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_FILTER_FAMILY;
        }
        else if (action == ActionType.CLICK_FILTER_FEATURED)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_FILTER_FEATURED;
        }
        else if (action == ActionType.CLICK_FILTER_GAMER)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_FILTER_GAMER;
        }
        else if (action == ActionType.CLICK_GD_LEARN_MORE)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_LEARN_MORE;
        }
        else if (action == ActionType.CLICK_MORE_GAMES)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_MORE_GAMES;
        }
        else if (action == ActionType.CLICK_PLAY_NOW)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_PLAY_NOW;
        }
        else if (action == ActionType.CLICK_TILE)
        {
            navigationAction = AnalyticsLogger.ENavActionType.CLICK_TILE;
        }

        AnalyticsLogger.EScreenSubScreen subScreenType = AnalyticsLogger.EScreenSubScreen.NA;
        if(subType == SubUiType.BOARD_GAMES)
        {
            subScreenType = AnalyticsLogger.EScreenSubScreen.CROSSPROMO_FILTER_BOARD;
        }
        else if (subType == SubUiType.FAMILY_GAMES)
        {
            subScreenType = AnalyticsLogger.EScreenSubScreen.CROSSPROMO_FILTER_FAMILY;
        }
        else if (subType == SubUiType.FEATURED_GAMES)
        {
            subScreenType = AnalyticsLogger.EScreenSubScreen.CROSSPROMO_FILTER_FEATURED;
        }
        else if (subType == SubUiType.GAMER_GAMES)
        {
            subScreenType = AnalyticsLogger.EScreenSubScreen.CROSSPROMO_FILTER_GAMER;
        }

        // Product name, digital flag, tile size and tile position are passed through unchanged.
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(from, to, navigationAction, screenContext, subScreenType, productName, isDigital, tileSize, tilePosition);
    }

    /// <summary>
    /// Fetches friend gift mails and merges them into the profile's mail dictionary by key,
    /// overwriting entries with the same key. Only a successful reply with a non-null list counts
    /// toward the friend tip.
    /// </summary>
    IEnumerator RefreshGiftMailList()
    {
        var giftparam = new GetFriendGiftMailListParameter();
        var getMailasync = MonoSingleton<NetworkManager>.instance.SendMessage
            <IGetFriendGiftMailListAPI, GetFriendGiftMailListParameter, GetFriendGiftMailListResult>
            (giftparam, null, null, true, 0, false, e => false);
        // Yielding on the request's coroutine waits for its reply before hasError and result are
        // read.
        yield return StartCoroutine(getMailasync);
        if (getMailasync.hasError)
        {
            Debugger.Log(string.Format("<color=red>GetFriendGiftMailList failed with error: {0}</color>", getMailasync.error.message));
        }

        else
        {
            Debugger.Log(string.Format("<color=green>GetFriendGiftMailList success</color>"));
            if(getMailasync.result.mails != null)
            {
                foreach(var kv in getMailasync.result.mails)
                {
                    UserProfile.current.gameInfo.mailInfos[kv.Key] = kv.Value;
                }
                friendTipStateIndex++;
            }
        }
    }


    /// <summary>
    /// Same merge as the gift mail refresh. In addition, any unpicked type 8 mail turns on the
    /// daily solo reward hint and the event tip image.
    /// </summary>
    IEnumerator RefreshNormalMailList()
    {
        var param = new GetMailListParameter();
        var getMailasync = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailListAPI, GetMailListParameter, GetMailListResult>(param, null, null, true, 0, false, (e) => { return false; });

        yield return StartCoroutine(getMailasync);
        if (getMailasync.hasError)
        {
            Debugger.Log(string.Format("<color=red>GetMailList failed with error: {0}</color>", getMailasync.error.message));
        }
        else
        {
            Debugger.Log(string.Format("<color=green>GetMailList success</color>"));
            if (getMailasync.result.mails != null)
            {
                foreach (var kv in getMailasync.result.mails)
                {
                    UserProfile.current.gameInfo.mailInfos[kv.Key] = kv.Value;

                    if (kv.Value.type == 8 && kv.Value.picked == false)
                    {
                        isHaveEventTip = true;

                        UIHintController.instance.SetHint(UIHintController.EEventHint.DailySoloReward, true);
                        _imgEventTip.SetActive(isHaveEventTip);
                    }
                }
                // Both counters advance only after a successful reply with a non-null list.
                friendTipStateIndex++;
                eventTipStateIndex++;
                  
            }
        }
    }
        
    void OnFinishGetGiftRecords(long timestamp, int sendcount, int getcount, List<string> ids)
    {
        // The timestamp is in milliseconds and is divided by 1000 before conversion. The limit
        // applies only when the record falls on the same calendar date as server time.
        DateTime dt = TimeUtility.ToDateTime(timestamp / 1000);
       
        if (TimeUtility.ToDateTime(TimeManager.instance.serverStampSeconds).Date == dt.Date
            && getcount >= UIPanelFriendList.MAX_RECEIVEGIFT_COUNT)
        {
            isExceedMaxCount = true;
        }
        // Counts as one of the three friend replies whether or not the limit was reached.
        friendTipStateIndex++;
    }

	/// <summary>
	/// Sets arena hints from a battle result reply, then copies the returned duel points,
	/// experience, gold and stars into the profile.
	/// </summary>
	void OnFinishGetBattleResult(UserDataTemplate userDataTemplate, AiPVPArenaBoxStatusInfo boxStatus,
		Dictionary<int, AiPVPBattleResultInfo> attackinfos, Dictionary<int, AiPVPBattleResultInfo> defenseInfos,
		Dictionary<int, ArenaBoxEarnBoxStatusInfo> pvpbattleBoxstatus, int pvpBattleRecord, ErrorCode e)
	{
		//judge whether exist defense
		bool isHaveTip = false;

		List<AiPVPBattleResultInfo> lastList = null;

		// Any defense record for this account turns on the defense hint.
		lastList = TournamentController.GetDefenseRecord(defenseInfos, UserProfile.current.account.id);

		if (lastList != null && lastList.Count > 0)
		{
			UIHintController.instance.SetHint(UIHintController.EArenaHint.Defense, true);
			isHaveTip = true;
		}

		//judge whether exist unopened arena star box
		List<PVPArenaBoxInfo> curBoxConfig = null;
		// Looks up the box configuration for the arena matching the current duel points. It must
		// exist and be non-empty, because the next line takes a modulo of its count and indexes
		// into it.
		PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint), out curBoxConfig);

		// The box number cycles through the arena's boxes. Example: with 4 boxes and boxNum 6, the
		// index is 2, and the hint turns on once the player's stars reach that box's cost.
		int enableBox = boxStatus.boxNum % curBoxConfig.Count;
		if (UserProfile.current.gameInfo.pvpStar >= curBoxConfig[enableBox].cost)
		{
			isHaveTip = true;
			UIHintController.instance.SetHint(UIHintController.EArenaHint.ArenaStarBox, true);
		}
		// The tip shows the aggregated arena hint, which may include hints set elsewhere.
		_imgDuelTip.SetActive(UIHintController.instance.getHintState(UIHintController.EHint.Arena));

		// The profile updates come after the hint checks, so those checks use duelpoint and
		// pvpStar as they were before this reply.
		UserProfileManager.instance.UpdateDuelPoint(userDataTemplate.duelPoint);
		UserProfileManager.instance.UpdateExperience(userDataTemplate.experience);
		UserProfileManager.instance.UpdateGold(userDataTemplate.gold);
		UserProfileManager.instance.UpdatePVPStar(userDataTemplate.pvpStar);
	}

    void OnFinishGetBoxState(bool isOpenable, bool isHaveTaskFinish)
    {
        // The gold-rush hints take the reply's values, which can clear them. The event tip flag
        // only ORs them in, so it stays on until InitUIPrompt resets it.
        eventTipStateIndex++;
        UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushBox, isOpenable);
        UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, isHaveTaskFinish);
        isHaveEventTip = isOpenable || isHaveEventTip || isHaveTaskFinish;
        _imgEventTip.SetActive(isHaveEventTip);
    }
}
