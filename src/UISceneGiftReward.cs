/*
 * Shows a gift screen with two parts: a seven-slot daily login reward calendar and four
 * social-channel follow rewards. On startup, StartInitDailyGift reads the saved login-reward state
 * and fills the calendar. OnEnable asks the server which social rewards were already claimed, and
 * RefreshStatuses repaints the badges from that answer. A social button click opens the channel's
 * page and, if the reward is still open, claims it through GetRewardProcess. GetLoginReward claims
 * the day's login reward and then collects the resulting mail's attachments, in that order. It
 * repaints the current slot, and on the seventh day of a week it opens a box-opening screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISceneGiftReward : UIBase
{
    [Header("DailyGift")]
    [SerializeField]
    private GameObject uiLoginRewardItemPrefab;
    /// <summary>
    /// One container per weekday slot, indexed 0 to 6, into which reward item instances are
    /// spawned. Each container's parent must have children named "Day", "ImgTitle" and
    /// "SunShineMask", because both the init and claim code look them up by name.
    /// </summary>
    [SerializeField]
    private Transform[] rewardLists;
    /// <summary>
    /// 1-based running login day taken from the profile. Week slots and the day within the week are
    /// derived from it by subtracting 1 before dividing.
    /// </summary>
    private int dayIndex;
    [SerializeField]
    private Sprite sprTitle;
    [SerializeField]
    private Sprite sprHighlightTitle;

    [Header("Buttons")]
    [Header("SocialGift")]
    [SerializeField]
    private Button _btnInstagram;

    [SerializeField]
    private Button _btnYoutube;

    [SerializeField]
    private Button _btnFacebook;

    [SerializeField]
    private Button _btnTwitter;

    [SerializeField]
    [Header("Rewards")]
    private RectTransform _rtfInstagram;

    [SerializeField]
    private RectTransform _rtfYoutube;

    [SerializeField]
    private RectTransform _rtfFacebook;

    [SerializeField]
    private RectTransform _rtfTwitter;

    [SerializeField]
    private Text _txtInstagram;

    [SerializeField]
    private Text _txtYoutube;

    [SerializeField]
    private Text _txtFacebook;

    [SerializeField]
    private Text _txtTwitter;

    [SerializeField]
    private Image _imgCheckInstagram;

    [SerializeField]
    private Image _imgCheckYoutube;

    [SerializeField]
    private Image _imgCheckFacebook;

    [SerializeField]
    private Image _imgCheckTwitter;

    [SerializeField]
    private Button _btnClose;

    /// <summary>
    /// Maps a social id to true when that reward is already claimed. Null means no server answer
    /// has been applied yet, and in that state no reward counts as available.
    /// </summary>
    private Dictionary<string, bool> _statuses;

    /// <summary>
    /// True while the next login reward timestamp is still in the future, meaning today's reward
    /// was already taken. It gates the current-day glow and the current-day click.
    /// </summary>
    private bool hasGotReward = true;
    public static Color32 COLOR_GIFT_GRAY = new Color32(178, 178, 178, byte.MaxValue);
    private Color32 COLOR_FREEGEM_CHECK = new Color32(84, 157, 20, byte.MaxValue);
    private static Dictionary<string, int> alr;

    private void Awake()
    {
        // All four social badges show the same configured gem amount. The badges and check marks
        // stay hidden until RefreshStatuses runs with real data.
        _btnClose.onClick.AddListener(OnClickClose);
        _btnInstagram.onClick.AddListener(OnClickInstagram);
        _btnYoutube.onClick.AddListener(OnClickYoutube);
        _btnFacebook.onClick.AddListener(OnClickFacebook);
        _btnTwitter.onClick.AddListener(OnClickTwitter);
        int value = GameConfig.GetValue<int>("social_follow_reward_gem");
        _txtInstagram.text = string.Format("+{0}", (object)value);
        _txtYoutube.text = string.Format("+{0}", (object)value);
        _txtFacebook.text = string.Format("+{0}", (object)value);
        _txtTwitter.text = string.Format("+{0}", (object)value);
        _rtfInstagram.gameObject.SetActive(false);
        _rtfYoutube.gameObject.SetActive(false);
        _rtfFacebook.gameObject.SetActive(false);
        _rtfTwitter.gameObject.SetActive(false);
        _imgCheckInstagram.gameObject.SetActive(false);
        _imgCheckYoutube.gameObject.SetActive(false);
        _imgCheckFacebook.gameObject.SetActive(false);
        _imgCheckTwitter.gameObject.SetActive(false);
    }

    private void Start()
    {
        // Passing null hides the four reward badges, so nothing is claimable until
        // GetStatusesProcess delivers server statuses.
        RefreshStatuses(null);
        StartCoroutine(StartInitDailyGift());
    }
    private System.Collections.IEnumerator StartInitDailyGift()
    {
        // In offline mode the whole screen deactivates itself before any calendar slot is built.
        if (MonoSingleton<Dobble.Net.NetworkManager>.instance.offline)
        {
            this.gameObject.SetActive(false);
            yield break;
        }
        this.dayIndex = UserProfile.current.gameInfo.loginRewardInfo.dayIndex;
        // Compares the stored next-claim time with the server clock in milliseconds. If the next
        // claim time is still ahead, today's reward counts as already collected.
        this.hasGotReward = UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp > TimeManager.instance.serverStampMillisecondsBySystem;
        yield return null;
        int tutorialIndex = GameConfig.GetValue<int>("daily_reward_active_after_tutorial_id");
        if (!TutorialProgressRecorder.IsTutorialCompleted(tutorialIndex))
        {
        }
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE, AnalyticsLogger.ENavActionType.BOOT_GAME, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
        // Integer division snaps to the first day of the current week, minus one. Example:
        // dayIndex 10 gives 9 / 7 * 7 = 7, so the slots show days 8 to 14. Day 10 lands in slot 3,
        // and days 8 and 9 count as past.
        int weekStartIndex = (this.dayIndex - 1) / 7 * 7;
        // A start of 35 (dayIndex 36 to 42) is pulled back to 28. Example: dayIndex 36 then shows
        // days 29 to 35, and every one of those is below 36, so all seven slots render as past.
        if (weekStartIndex == 35)
        {
            weekStartIndex = 28;
        }
        for (int i = 1; i <= 7; i++)
        {
            this.rewardLists[i - 1].transform.parent.FindChild("Day").GetComponent<Text>().text = string.Format(LocalizationManager.Get("LOC_DAY"), i);
            // Days before dayIndex use the highlighted title sprite. The current day and future
            // days use the plain one.
            this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = ((weekStartIndex + i < this.dayIndex) ? this.sprHighlightTitle : this.sprTitle);
            // Only the slot for today shows the shine, and only while today's reward is still
            // unclaimed.
            this.rewardLists[i - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(weekStartIndex + i == this.dayIndex && !this.hasGotReward);
            if (weekStartIndex + i < this.dayIndex)
            {
                this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().color = COLOR_GIFT_GRAY;
                this.rewardLists[i - 1].transform.parent.GetComponent<Image>().color = COLOR_GIFT_GRAY;
                this.rewardLists[i - 1].transform.parent.FindChild("Day").GetComponent<Text>().color = COLOR_GIFT_GRAY;
                // The rope images are optional in a slot, so each one is looked up and
                // null-checked before it is tinted.
                if (this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle/ImgRope1"))
                {
                    this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle/ImgRope1").GetComponent<Image>().color = COLOR_GIFT_GRAY;
                }
                if (this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle/ImgRope2"))
                {
                    this.rewardLists[i - 1].transform.parent.FindChild("ImgTitle/ImgRope2").GetComponent<Image>().color = COLOR_GIFT_GRAY;
                }
            }
            int targetDayIndex = weekStartIndex + i;
            // Each reward entry for that absolute day becomes one item instance in the slot. The
            // instances are reset to local scale one and position zero after reparenting, so their
            // layout does not inherit the prefab's world transform.
            List<LoginRewardDataManager.LoginReward> rewardList = LoginRewardDataManager.GetLoginReward(targetDayIndex);
            foreach (LoginRewardDataManager.LoginReward current in rewardList)
            {
                GameObject loginRewardItem = UnityEngine.Object.Instantiate<GameObject>(this.uiLoginRewardItemPrefab);
                loginRewardItem.transform.SetParent(this.rewardLists[i - 1]);
                loginRewardItem.transform.localScale = Vector3.one;
                loginRewardItem.transform.localPosition = Vector3.zero;
                UILoginRewardItem uiLoginRewardItem = loginRewardItem.GetComponent<UILoginRewardItem>();
                uiLoginRewardItem.LoginReward = current;
                // Items for past days start checked. Glow is turned off for every item.
                uiLoginRewardItem.SetCheckState(weekStartIndex + i < this.dayIndex, true);
                uiLoginRewardItem.SetGlowState(false);
            }
        }
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // The social statuses are fetched again every time the screen becomes active, not only on
        // first show.
        base.StartCoroutine(GetStatusesProcess());
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        // The back/escape key takes the same path as the close button, including the sound and the
        // screen analytics.
        OnClickClose();
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo");
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.GIFT_REWARD_PAGE;
    }

    public override void Close()
    {
        base.Close();
    }

    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.GIFT_REWARD_PAGE, AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.ENavActionType.CLICK_CLOSE, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
        MonoSingleton<UIManager>.instance.Close(this);
    }

    /// <summary>
    /// The claim coroutine and the page opening run independently. The page opens whether or not a
    /// reward is available or the claim succeeds. Clicks made before statuses load only open the
    /// page, because IsRewardAvailable is false while _statuses is null.
    /// </summary>
    private void OnClickInstagram()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickSocialInstagram");
        if (IsRewardAvailable("Instagram"))
        {
            StartCoroutine(GetRewardProcess("Instagram"));
        }
        Debug.Log("https://instagram.example/game-channel/");
        MonoSingleton<AnalyticsLogger>.instance.PreviousActionType = AnalyticsLogger.ENavActionType.CLICK_INSTAGRAM_BUTTON;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.FREE_GEMS, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, AnalyticsLogger.ENavActionType.CLICK_INSTAGRAM_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
        Application.OpenURL("https://instagram.example/game-channel/");
    }

    private void OnClickYoutube()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickSocialYoutube");
        if (IsRewardAvailable("Youtube"))
        {
            StartCoroutine(GetRewardProcess("Youtube"));
        }
        Debug.Log("https://youtube.example/game-channel");
        MonoSingleton<AnalyticsLogger>.instance.PreviousActionType = AnalyticsLogger.ENavActionType.CLICK_YOUTUBE_BUTTON;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.FREE_GEMS, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, AnalyticsLogger.ENavActionType.CLICK_YOUTUBE_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
        Application.OpenURL("https://youtube.example/game-channel");
    }

    private void OnClickFacebook()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        Debug.Log("OnClickSocialFacebook");
        if (IsRewardAvailable("Facebook"))
        {
            StartCoroutine(GetRewardProcess("Facebook"));
        }
        Debug.Log("https://facebook.example/game-channel");
        MonoSingleton<AnalyticsLogger>.instance.PreviousActionType = AnalyticsLogger.ENavActionType.CLICK_FACEBOOK_BUTTON;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.FREE_GEMS, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, AnalyticsLogger.ENavActionType.CLICK_FACEBOOK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
        Application.OpenURL("https://facebook.example/game-channel");
    }

    private void OnClickTwitter()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        Debug.Log("OnClickSocialTwitter");
        LocalizationUniverse language = UnityEngine.Object.FindObjectOfType<LocalizationUniverse>();
        if (IsRewardAvailable("Twitter"))
        {
            StartCoroutine(GetRewardProcess("Twitter"));
        }
        // The analytics record is written before the page opens, so it is logged even though the
        // app may lose focus right after.
        MonoSingleton<AnalyticsLogger>.instance.PreviousActionType = AnalyticsLogger.ENavActionType.CLICK_TWITTER_BUTTON;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.FREE_GEMS, AnalyticsLogger.EScreenType.EXTERNAL_WEB_PAGE, AnalyticsLogger.ENavActionType.CLICK_TWITTER_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);

        // French app language opens a separate channel page. Every other language uses the default
        // one.
        if (LocalizationManager.instance.AppLanguage == LocalizationManager.ELanguageType.French)
        {
            Debug.Log("https://twitter.example/game_channel_fr");
            Application.OpenURL("https://twitter.example/game_channel_fr");
        }
        else
        {
            Debug.Log("https://twitter.example/game_channel");
            Application.OpenURL("https://twitter.example/game_channel");
        }
    }

    /// <summary>
    /// Shows the loading overlay for the whole request. On error, it only logs and hides the
    /// overlay, leaving _statuses as it was, which after Start means null with the badges hidden.
    /// </summary>
    private System.Collections.IEnumerator GetStatusesProcess()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();

        var param = new Dobble.Net.SocialFollowGetStatusesParameter();
        var result = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.ISocialFollowGetStatusesAPI, Dobble.Net.SocialFollowGetStatusesParameter, Dobble.Net.SocialFollowGetStatusesResult>(param);

        yield return StartCoroutine(result);

        if (result.hasError == true)
        {
            Debugger.Log(string.Format("<color=red>SocialFollowGetStatuses failed with error {0}</color>", result.error.message));

            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        RefreshStatuses(result.result.statuses);
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    /// <summary>
    /// Claims one social reward. The socialId string must match the keys used in _statuses and in
    /// the switch below.
    /// </summary>
    private System.Collections.IEnumerator GetRewardProcess(string socialId)
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();

        // Waits one frame after showing the loading overlay before building the request.
        yield return null;

        var param = new Dobble.Net.SocialFollowGetRewardParameter();
        param.socialId = socialId;
        var result = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.ISocialFollowGetRewardAPI, Dobble.Net.SocialFollowGetRewardParameter, Dobble.Net.SocialFollowGetRewardResult>(param);

        yield return StartCoroutine(result);

        if (result.hasError == true)
        {
            Debugger.Log(string.Format("<color=red>SocialFollowGetReward failed with error {0}</color>", result.error.message));

            MonoSingleton<LoadingManager>.instance.HideLoading();
            yield break;
        }

        // Granted items are merged into the profile and saved before analytics are logged, so the
        // inventory does not depend on logging.
        UserProfileManager.instance.UpdateItems(result.result.items);
        UserProfileManager.instance.Save();

        int quantity = GameConfig.GetValue<int>("social_follow_reward_gem");
        // Defaults to the first channel's context, so an id that matches no case is logged under
        // that context.
        AnalyticsLogger.EContext context = AnalyticsLogger.EContext.OPEN_SOCIAL_CHANNEL_INSTAGRAM;
        switch (socialId)
        {
            case "Instagram":
                context = AnalyticsLogger.EContext.OPEN_SOCIAL_CHANNEL_INSTAGRAM;
                break;
            case "Youtube":
                context = AnalyticsLogger.EContext.OPEN_SOCIAL_CHANNEL_YOUTUBE;
                break;
            case "Facebook":
                context = AnalyticsLogger.EContext.OPEN_SOCIAL_CHANNEL_FACEBOOK;
                break;
            case "Twitter":
                context = AnalyticsLogger.EContext.OPEN_SOCIAL_CHANNEL_TWITTER;
                break;
        }

        // Hour, minute, second and millisecond are appended as numbers with no separators.
        // Example: 9:05:07.042 appends "95742" after the account id and an underscore.
        string tx_id_box = "login_reward_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;

        // One drop event is logged per granted item. The logged value is the configured gem
        // amount, not the item's own count.
        foreach (var eachItem in result.result.items)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                "player",
                true,
                context,
                AnalyticsLogger.EItemFrom.REWARD,
                AnalyticsLogger.EItemTo.INVENTORY,
                contextID: null, dest: null,
                itemId: ItemTypeUtilty.GetItemUni(eachItem.id),
                isCostHard: false,
                virtualItemId: ItemTypeUtilty.GetItemUni(eachItem.id),
                virtualItemCategory: ItemTypeUtilty.GetItemType(eachItem.id).ToString(),
                value: (float)quantity,
                tx_id: tx_id_box);
        }

        // The statuses returned with the reward replace the local map, which repaints the badge as
        // claimed.
        RefreshStatuses(result.result.statuses);
        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    private bool IsRewardAvailable(string socialId)
    {
        // A reward is available only once statuses are loaded and the id is either absent from the
        // map or mapped to false.
        return _statuses != null && (_statuses.ContainsKey(socialId) == false || _statuses[socialId] == false);
    }

    /// <summary>
    /// Stores the map, then toggles each badge's visibility on whether any map exists. Each badge
    /// is then drawn either as claimed (check mark, green text, gray background) or as open
    /// (white). With null, every badge counts as not available, so the check marks are set on while
    /// their containers are hidden.
    /// </summary>
    private void RefreshStatuses(Dictionary<string, bool> statuses)
    {
        _statuses = statuses;

        _rtfInstagram.gameObject.SetActive(_statuses != null);
        _rtfYoutube.gameObject.SetActive(_statuses != null);
        _rtfFacebook.gameObject.SetActive(_statuses != null);
        _rtfTwitter.gameObject.SetActive(_statuses != null);

        if (IsRewardAvailable("Instagram") == false)
        {
            _imgCheckInstagram.gameObject.SetActive(true);
            _txtInstagram.color = COLOR_FREEGEM_CHECK;
            _rtfInstagram.GetComponent<Image>().color = Color.gray;
        }
        else
        {
            _imgCheckInstagram.gameObject.SetActive(false);
            _txtInstagram.color = Color.white;
            _rtfInstagram.GetComponent<Image>().color = Color.white;
        }

        if (IsRewardAvailable("Youtube") == false)
        {
            _imgCheckYoutube.gameObject.SetActive(true);
            _txtYoutube.color = COLOR_FREEGEM_CHECK;
            _rtfYoutube.GetComponent<Image>().color = Color.gray;
        }
        else
        {
            _imgCheckYoutube.gameObject.SetActive(false);
            _txtYoutube.color = Color.white;
            _rtfYoutube.GetComponent<Image>().color = Color.white;
        }

        if (IsRewardAvailable("Facebook") == false)
        {
            _imgCheckFacebook.gameObject.SetActive(true);
            _txtFacebook.color = COLOR_FREEGEM_CHECK;
            _rtfFacebook.GetComponent<Image>().color = Color.gray;
        }
        else
        {
            _imgCheckFacebook.gameObject.SetActive(false);
            _txtFacebook.color = Color.white;
            _rtfFacebook.GetComponent<Image>().color = Color.white;
        }

        if (IsRewardAvailable("Twitter") == false)
        {
            _imgCheckTwitter.gameObject.SetActive(true);
            _txtTwitter.color = COLOR_FREEGEM_CHECK;
            _rtfTwitter.GetComponent<Image>().color = Color.gray;
        }
        else
        {
            _imgCheckTwitter.gameObject.SetActive(false);
            _txtTwitter.color = Color.white;
            _rtfTwitter.GetComponent<Image>().color = Color.white;
        }
    }

    void OnClickCurDayItem(object sender, UnityEngine.EventSystems.PointerEventData data)
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // Tapping the current day only claims while today's reward is still open. OnClickGetReward
        // below claims with no such check.
        if (false == hasGotReward)
        {
            StartCoroutine(GetLoginReward());
        }
    }

    void OnClickGetReward()
    {
        StartCoroutine(GetLoginReward());
    }

    /// <summary>
    /// Claims today's login reward in two server steps. The first step returns a mail with
    /// attachments plus the next claim time. The second step collects that mail's attachments into
    /// the profile. Either step failing hides the loading overlay, deactivates this screen and
    /// reports a dialog close, and nothing after it runs.
    /// </summary>
    private IEnumerator GetLoginReward()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_GETREWARD"));

        var param = new Dobble.Net.GetLoginRewardParameter();
        var result = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.IGetLoginRewardAPI, Dobble.Net.GetLoginRewardParameter, Dobble.Net.GetLoginRewardResult>(param);

        yield return StartCoroutine(result);

        if (result.hasError)
        {            
            MonoSingleton<LoadingManager>.instance.HideLoading();
            this.gameObject.SetActive(false);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }

        // The mail is stored in the profile under its unique key. Dictionary.Add throws if that
        // key is already present.
        UserProfile.current.gameInfo.mailInfos.Add(result.result.mail.uniqueKey, result.result.mail);
        UserProfileManager.instance.Save();
        string tx_id = "login_reward_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;

        foreach (ItemInfo eachItem in result.result.mail.attachements)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                "player",
                true,
                AnalyticsLogger.EContext.DAILY_REWARD,
                AnalyticsLogger.EItemFrom.REWARD,
                AnalyticsLogger.EItemTo.INVENTORY,
                MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, null,
                ItemTypeUtilty.GetItemUni(eachItem.id),
                false,
                ItemTypeUtilty.GetItemUni(eachItem.id), ItemTypeUtilty.GetItemType(eachItem.id).ToString(), (float)eachItem.count, tx_id);
        }

        // The new next-claim time is stored in the profile. The hasGotReward field is not changed
        // here.
        UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp = result.result.nextGetLoginRewardTimestamp;

        string mailId = result.result.mail.uniqueKey;
        var getMailAttachmentParam = new Dobble.Net.GetMailAttachmentsParameter();
        // Only this one mail id is requested. After success, the mail is marked picked under the
        // same key it was added with above.
        getMailAttachmentParam.mailIds.Add(mailId);
        var getMailAttachmentResult = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.IGetMailAttachmentsAPI, Dobble.Net.GetMailAttachmentsParameter, Dobble.Net.GetMailAttachmentsResult>(getMailAttachmentParam);

        yield return StartCoroutine(getMailAttachmentResult);

        if (getMailAttachmentResult.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            this.gameObject.SetActive(false);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }

        UserProfile.current.gameInfo.mailInfos[mailId].picked = true;

        // The unlock listeners are registered only around the item and inventory updates, so
        // unlocks raised there are collected into the dialog's static lists. They are removed one
        // frame later.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
        UserProfileManager.instance.UpdateItems(getMailAttachmentResult.result.items);
        UserProfileManager.instance.UpdateInventory(getMailAttachmentResult.result.inventoryItems);
        UserProfileManager.instance.Save();
        yield return null;
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);

        MonoSingleton<LoadingManager>.instance.HideLoading();

        // Maps the 1-based day to its weekday slot. Example: dayIndex 10 gives 9 % 7 + 1 = 3, so
        // slot index 2 is repainted as collected.
        int dayInWeek = (this.dayIndex - 1) % 7 + 1;
        this.rewardLists[dayInWeek - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = this.sprHighlightTitle;
        this.rewardLists[dayInWeek - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(false);

        // Every item already spawned in today's slot is set to checked and its glow turned off.
        for (int i = 0; i < this.rewardLists[dayInWeek - 1].childCount; i++)
        {
            Transform tf = this.rewardLists[dayInWeek - 1].GetChild(i);
            tf.GetComponent<UILoginRewardItem>().SetCheckState(true, false);
            tf.GetComponent<UILoginRewardItem>().SetGlowState(false);
        }

        // On the seventh day of a week, the box reward is the entry whose item id starts with
        // "Bx".
        if (7 == dayInWeek)
        {
            LoginRewardDataManager.LoginReward reward = LoginRewardDataManager.GetLoginReward(this.dayIndex).Find(v => v.ItemId.StartsWith("Bx"));
            string boxID = reward.ItemId;
            Dictionary<string, int> boxItems = new Dictionary<string, int>();
            // Gem attachments are skipped. Counts for repeated item ids are summed, so the box
            // screen receives one entry per non-gem item.
            foreach (ItemInfo item in result.result.mail.attachements)
            {
                if (ItemTypeUtilty.GetType(item.id) == ItemType.Gem)
                {
                    continue;
                }

                if (boxItems.ContainsKey(item.id))
                {
                    boxItems[item.id] += item.count;
                }
                else
                {
                    boxItems[item.id] = item.count;
                }
            }

            if (boxItems.Count > 0)
            {
                UISceneOpenBox uiOpenBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
                uiOpenBox.BoxType = UISceneOpenBox.EBoxType.DailyRewardBox;
                int id = 1;
                // The box kind comes from the last character of the box id. Example: an id ending
                // in "3" gives 3. A non-digit makes TryParse set id to 0.
                int.TryParse(boxID.Substring(boxID.Length - 1, 1), out id);
                uiOpenBox.Init(boxItems, (UIControlBox.EBoxType)id);

                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.BOOT_GAME, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
            }
        }

        // If the updates above collected any new unlocks, the dialog opens. This coroutine keeps
        // polling each frame until the dialog closes, so it does not end before the player
        // dismisses it.
        if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
        {
            MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked");

            while (MonoSingleton<UIManager>.instance.IsOpen("UIDialogNewUnlocked"))
            {
                yield return null;
            }
        }
    }

    private void OnDobbleUnlocked(EventBase eb)
    {
        // Each unlocked id is added only once, even if the event fires again for the same id.
        if (UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue) == false)
        {
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }

    private void OnPowerUnlocked(EventBase eb)
    {
        if (UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue) == false)
        {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }
}
