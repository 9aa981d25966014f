/*
 * Shows a seven-day login reward calendar and claims the current day's reward from the server.
 * Start closes the dialog when offline, when the stored next-claim time is still ahead of server
 * time, or when a configured tutorial is not yet completed. Otherwise it fills seven day columns
 * for the week containing dayIndex and wires the two buttons. The claim button runs
 * GetLoginReward, which requests the reward mail, then its attachments, then updates the profile
 * and marks the day as checked. On day seven the box contents go to the box-opening scene; on
 * other days any new unlocks are shown first, and then dayIndex advances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dobble.Net;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDialogLoginReward : UIBase
{
    [SerializeField]
    private GameObject uiLoginRewardItemPrefab;

    [SerializeField]
    private Transform[] rewardLists;

    [SerializeField]
    private Button btnGetReward;

    [SerializeField]
    private Button btnOk;

    [SerializeField]
    private GameObject rootObj;

    [SerializeField]
    private Sprite sprTitle;

    [SerializeField]
    private Sprite sprHighlightTitle;

    /// <summary>
    /// Treated as 1-based and counted across weeks; for example, dayIndex 9 is the second day of
    /// the second week.
    /// </summary>
    private int dayIndex;

    /// <summary>
    /// True when the stored next-claim timestamp in milliseconds is later than server time, meaning
    /// the current reward was already claimed.
    /// </summary>
    private bool hasGotReward;

    private IEnumerator Start()
    {
        if (MonoSingleton<NetworkManager>.instance.offline)
        {
            MonoSingleton<UIManager>.instance.Close(this);
            yield break;
        }
        dayIndex = UserProfile.current.gameInfo.loginRewardInfo.dayIndex;
        // Compares against the server clock rather than the device clock.
        hasGotReward = UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp > TimeManager.instance.serverStampMilliseconds;
        if (hasGotReward)
        {
            MonoSingleton<UIManager>.instance.Close(this);
            yield break;
        }
        // The root stays hidden during the one-frame wait, so nothing shows before the tutorial
        // check decides whether the dialog stays open.
        rootObj.SetActive(false);
        yield return null;
        // The config value is a tutorial id; the calendar only appears once that tutorial is
        // completed.
        int activeAfterTutorialId = GameConfig.GetValue<int>("daily_reward_active_after_tutorial_id");
        if (!TutorialProgressRecorder.IsTutorialCompleted(activeAfterTutorialId))
        {
            MonoSingleton<UIManager>.instance.Close(this);
            rootObj.SetActive(true);
            yield break;
        }
        rootObj.SetActive(true);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE, AnalyticsLogger.ENavActionType.BOOT_GAME, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
        // Integer division rounds down to the day before the current week starts: dayIndex 9 gives
        // (8/7)*7 = 7, so the columns show days 8 to 14.
        int daysBeforeWeek = (dayIndex - 1) / 7 * 7;
        // Column i uses rewardLists[i - 1], so rewardLists needs seven entries, and each parent
        // needs children named Day, ImgTitle and SunShineMask.
        for (int i = 1; i <= 7; i++)
        {
            rewardLists[i - 1].transform.parent.FindChild("Day").GetComponent<Text>().text = string.Format(LocalizationManager.Get("LOC_DAY"), i);
            // Only the current, unclaimed day gets the highlight title and the sunshine effect.
            rewardLists[i - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = ((daysBeforeWeek + i == dayIndex && !hasGotReward) ? sprHighlightTitle : sprTitle);
            rewardLists[i - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(daysBeforeWeek + i == dayIndex && !hasGotReward);
            // Rewards are looked up by absolute day number, not by day within the week.
            List<LoginRewardDataManager.LoginReward> loginReward = LoginRewardDataManager.GetLoginReward(daysBeforeWeek + i);
            foreach (LoginRewardDataManager.LoginReward item in loginReward)
            {
                // Each reward entry gets its own item instance under the day's list, with scale
                // and position reset after parenting.
                GameObject gameObject = UnityEngine.Object.Instantiate(uiLoginRewardItemPrefab);
                gameObject.transform.SetParent(rewardLists[i - 1]);
                gameObject.transform.localScale = Vector3.one;
                gameObject.transform.localPosition = Vector3.zero;
                UILoginRewardItem component = gameObject.GetComponent<UILoginRewardItem>();
                component.LoginReward = item;
                // Earlier days show their check at once, with no fade; with dayIndex 9, day 8 is
                // checked and days 9 to 14 are not.
                component.SetCheckState(daysBeforeWeek + i < dayIndex || (daysBeforeWeek + i == dayIndex && hasGotReward), instantly: true);
                component.SetGlowState(false);
            }
        }
        // Only one of the two buttons is visible: claim when unclaimed, OK when claimed.
        btnGetReward.gameObject.SetActive(!hasGotReward);
        btnGetReward.onClick.AddListener(OnClickGetReward);
        btnOk.gameObject.SetActive(hasGotReward);
        btnOk.onClick.AddListener(OnClickOk);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Escape acts as OK only while that button is shown and interactable, so it does nothing
    /// before claiming or while SetOkBtn has hidden it.
    /// </summary>
    protected override void OnEscape()
    {
        if (btnOk.isActiveAndEnabled && btnOk.interactable)
        {
            OnClickOk();
        }
    }

    /// <summary>
    /// Restores the analytics screen type when this dialog is back on top.
    /// </summary>
    public override void Resume()
    {
        base.Resume();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DAILY_REWARD_PAGE;
    }

    private void Update()
    {
    }

    private void OnClickGetReward()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        StartCoroutine(GetLoginReward());
        // Disabling the button right after starting the coroutine prevents repeated clicks from
        // sending a second claim request.
        btnGetReward.interactable = false;
    }

    private IEnumerator GetLoginReward()
    {
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_GETREWARD"));
        GetLoginRewardParameter param = new GetLoginRewardParameter();
        AsyncResult<GetLoginRewardParameter, GetLoginRewardResult, NetError> result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetLoginRewardAPI, GetLoginRewardParameter, GetLoginRewardResult>(param);
        // Running the AsyncResult as a coroutine waits until the request finishes.
        yield return StartCoroutine(result);
        // On failure the dialog closes without retrying, and the profile is left untouched.
        if (result.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            MonoSingleton<UIManager>.instance.Close(this);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }
        // The reward arrives as a mail; it is stored and saved before its attachments are
        // requested.
        UserProfile.current.gameInfo.mailInfos.Add(result.result.mail.uniqueKey, result.result.mail);
        UserProfileManager.instance.Save();
        MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, AnalyticsLogger.EContext.DAILY_REWARD, AnalyticsLogger.EGachaSource.DAILY_GIFT, string.Empty);
        // Local time parts are joined without separators, so 9:05:03.042 gives "95342"; every
        // attachment log for this claim shares this id.
        string tx_id_box = "login_reward_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
        foreach (ItemInfo attachement in result.result.mail.attachements)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, AnalyticsLogger.EContext.DAILY_REWARD, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, null, ItemTypeUtilty.GetItemUni(attachement.id), isCostHard: false, ItemTypeUtilty.GetItemUni(attachement.id), ItemTypeUtilty.GetItemType(attachement.id).ToString(), attachement.count, tx_id_box);
        }
        // Storing the next timestamp makes a reopened dialog close itself until that time.
        UserProfile.current.gameInfo.loginRewardInfo.nextGetRewardTimestamp = result.result.nextGetLoginRewardTimestamp;
        string mailId = result.result.mail.uniqueKey;
        // A second request claims the attachments of that single mail.
        GetMailAttachmentsParameter getMailAttachmentParam = new GetMailAttachmentsParameter();
        getMailAttachmentParam.mailIds.Add(mailId);
        AsyncResult<GetMailAttachmentsParameter, GetMailAttachmentsResult, NetError> getMailAttachmentResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(getMailAttachmentParam);
        yield return StartCoroutine(getMailAttachmentResult);
        // On this failure the mail stays in the profile but is not marked as picked.
        if (getMailAttachmentResult.hasError)
        {
            MonoSingleton<LoadingManager>.instance.HideLoading();
            MonoSingleton<UIManager>.instance.Close(this);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
            yield break;
        }
        UserProfile.current.gameInfo.mailInfos[mailId].picked = true;
        // These listeners are registered only around the item and inventory updates, collecting
        // newly unlocked ids into UIDialogNewUnlocked's static lists; they are removed after one
        // frame.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
        UserProfileManager.instance.UpdateItems(getMailAttachmentResult.result.items);
        UserProfileManager.instance.UpdateInventory(getMailAttachmentResult.result.inventoryItems);
        UserProfileManager.instance.Save();
        yield return null;
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
        MonoSingleton<LoadingManager>.instance.HideLoading();
        btnGetReward.gameObject.SetActive(false);
        btnOk.gameObject.SetActive(true);
        // Maps the absolute day to a column: dayIndex 14 gives 7, and dayIndex 15 gives 1.
        int dayInWeek = (dayIndex - 1) % 7 + 1;
        rewardLists[dayInWeek - 1].transform.parent.FindChild("ImgTitle").GetComponent<Image>().sprite = sprTitle;
        rewardLists[dayInWeek - 1].transform.parent.FindChild("SunShineMask").gameObject.SetActive(false);
        for (int i = 0; i < rewardLists[dayInWeek - 1].childCount; i++)
        {
            Transform child = rewardLists[dayInWeek - 1].GetChild(i);
            // Passing instantly false lets UILoginRewardItem.Update fade the check in.
            child.GetComponent<UILoginRewardItem>().SetCheckState(true, instantly: false);
            child.GetComponent<UILoginRewardItem>().SetGlowState(false);
        }
        // The seventh day of each week is the box day.
        if (dayInWeek == 7)
        {
            // The box is the reward whose id starts with "Bx", and the card is the one whose id
            // contains "Card", both taken from that day's reward table.
            LoginRewardDataManager.LoginReward loginReward = LoginRewardDataManager.GetLoginReward(dayIndex).Find((LoginRewardDataManager.LoginReward r) => r.ItemId.StartsWith("Bx"));
            string boxID = loginReward.ItemId;
            Dictionary<string, int> boxItems = new Dictionary<string, int>();
            LoginRewardDataManager.LoginReward tempReward = LoginRewardDataManager.GetLoginReward(dayIndex).Find((LoginRewardDataManager.LoginReward r) => r.ItemId.Contains("Card"));
            // Box contents are the attachments that are neither gems nor the listed card, with
            // counts summed for duplicate ids.
            foreach (ItemInfo attachement2 in result.result.mail.attachements)
            {
                if (ItemTypeUtilty.GetType(attachement2.id) == ItemType.Gem)
                {
                    continue;
                }
                if (tempReward != null && attachement2.id == tempReward.ItemId)
                {
                    continue;
                }
                if (boxItems.ContainsKey(attachement2.id))
                {
                    boxItems[attachement2.id] += attachement2.count;
                }
                else
                {
                    boxItems[attachement2.id] = attachement2.count;
                }
            }
            if (boxItems.Count > 0)
            {
                UISceneOpenBox uISceneOpenBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
                uISceneOpenBox.BoxType = UISceneOpenBox.EBoxType.DailyRewardBox;
                string boxType = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(boxID)].boxOpenType;
                // boxOpenType is parsed by name into UIControlBox.EBoxType; Enum.Parse throws if
                // no name matches.
                UIControlBox.EBoxType boxType2 = (UIControlBox.EBoxType)(int)Enum.Parse(typeof(UIControlBox.EBoxType), boxType);
                uISceneOpenBox.Init(boxItems, boxType2);
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX;
                MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.MAIN_MENU, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.BOOT_GAME, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
                // OK stays hidden while the box scene is open; SetOkBtn is public so it can be
                // shown again later.
                SetOkBtn(isAvailable: false);
            }
        }
        else if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
        {
            MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked");
            while (MonoSingleton<UIManager>.instance.IsOpen("UIDialogNewUnlocked"))
            {
                yield return null;
            }
        }
        // Runs only after both requests succeed; the error branches exit first and leave dayIndex
        // unchanged.
        UserProfile.current.gameInfo.loginRewardInfo.dayIndex++;
    }

    /// <summary>
    /// Adds the unlocked id from eventValue, cast to string, and skips ids already listed.
    /// </summary>
    private void OnDobbleUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
        }
    }

    private void OnPowerUnlocked(EventBase eb)
    {
        if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
        {
            UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
        }
    }

    /// <summary>
    /// Closes the dialog and reports the return to the main menu for analytics.
    /// </summary>
    private void OnClickOk()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
    }

    public void SetOkBtn(bool isAvailable)
    {
        btnOk.gameObject.SetActive(isAvailable);
    }
}
