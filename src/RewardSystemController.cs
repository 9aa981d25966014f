/*
 * Collects the items won from key boxes, sends them to the server through
 * PVPProxyManager.GetKeyBoxReward, and writes the returned items and inventory into the user
 * profile. AddReward queues items and starts a batch timer, and Update sends the whole batch once
 * the controller is initialized, no tutorial is running, and get_Reward_Interval has passed.
 * GetTutorialReward, GetBoxReward and GetReward use the same send path on demand, and each first
 * applies any unlimited-energy items locally. Keys come from watching an ad or spending gems, and
 * key_from records which source is logged for later rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardSystemController : MonoSingleton<RewardSystemController>
{
    public List<BoxRewardPoolConfig.DropBoxItemStatusInfo> rewardPool;
    /// <summary>
    /// Pending rewards waiting to be sent; the list is cleared once a batch is handed to the server
    /// call.
    /// </summary>
    public List<ItemInfo> rewardItems = new List<ItemInfo>();
    /// <summary>
    /// Filled by SetCurBoxOpenedReward and emptied by Reset; the send methods never read it.
    /// </summary>
    public List<ItemInfo> tutorialRewardList = new List<ItemInfo>();
    public int EarnKeyNum = 0;
    public bool isGettingReward = false;
    /// <summary>
    /// Blocks Update's automatic send until Init is called; Reset turns it off again.
    /// </summary>
    private bool isInitialize = false;
    public bool isFinishKeyRewardTutorial = true;
    public Dictionary<int, int> keyToCombo = new Dictionary<int, int>();
    public List<ItemInfo> topRewardList = new List<ItemInfo>();

    /// <summary>
    /// Source tag written into each AddReward analytics entry. It becomes "gem" or "ad" after keys
    /// are bought and stays that way until Reset.
    /// </summary>
    private string key_from = "key";
    /// <summary>
    /// Seconds between the first item of a batch and the automatic send; the start value is -1
    /// until AddReward first stamps it.
    /// </summary>
    private float get_Reward_Interval = 1.0f;
    private float get_Reward_start = -1.0f;

    public void Init()
    {        
        isInitialize = true;
    }

    /// <summary>
    /// Reset leaves get_Reward_start, EarnKeyNum, keyToCombo and topRewardList unchanged.
    /// </summary>
    public void Reset()
    {
        rewardItems.Clear();
        tutorialRewardList.Clear();
        isGettingReward = false;
        key_from = "key";
        isInitialize = false;
    }

    public void AddReward(ItemInfo item)
    {
        // A null item is logged and dropped, so it never enters the batch.
        if(item == null)
        {
            Debug.LogError("Can't find the reward from reward pool");
            return;
        }
        // Only the first item of an empty batch stamps the timer, so later items join the same
        // window without extending it. For example, items at t=10.0 and t=10.6 are both sent by
        // the first Update at t>=11.0.
        if (rewardItems.Count == 0)
        {
            get_Reward_start = Time.time;
        }
        rewardItems.Add(item);
        // The extra id joins the account id with hour, minute, second and millisecond, with no
        // separators between the time parts.
        MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                    "player", true,
                    AnalyticsLogger.EContext.KEY_REWARD, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY,
                    MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, null,
                    ItemTypeUtilty.GetItemUni(item.id), false,
                    ItemTypeUtilty.GetItemUni(item.id), ItemTypeUtilty.GetItemType(item.id).ToString(), item.count,
                    "key_reward_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond,
                    key_from);
    }

    public void SetKeys(int num)
    {
        // The dialog is looked up by name; if it is not open, the call does nothing.
        UIDialogBoxOpening uiBoxOpening = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening");
        if (uiBoxOpening != null)
        {
            uiBoxOpening.SetKeys(num);
        }
    }

    public int GetCurBoxOpenedOrder()
    {
        UIDialogBoxOpening uiBoxOpening = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening");
        if (uiBoxOpening != null)
        {
            return uiBoxOpening.GetCurBoxOpenedOrder();
        }
        // -1 means the box-opening dialog was not found.
        return -1;
    }

    public void SetCurBoxOpenedReward(int index, string itemID, int num)
    {
        ItemInfo item = new ItemInfo();
        item.id = itemID;
        item.count = num;
        item.type = ItemTypeUtilty.GetType(itemID);
        UIDialogBoxOpening uiBoxOpening = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening");
        // The item is kept only while the dialog exists; otherwise it is discarded.
        if (uiBoxOpening != null)
        {
            tutorialRewardList.Add(item);
        }
    }

    public IEnumerator GetTutorialReward(Callback onFinish)
    {
        if (rewardItems.Count > 0)
        {
			// The loading overlay is hidden only inside the server callback below.
			MonoSingleton<LoadingManager>.instance.ShowLoading();
			MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
			
            long unlimitedTime = 0;
            bool isHaveUnlimiteEnergyItem = false;
            // Unlimited-energy counts are summed into one call. For example, counts 3600 and 1800
            // give a single BuyUnlimitedEnergy(5400).
            for (int i = 0; i < rewardItems.Count; i++)
            {
                if (rewardItems[i].type == ItemType.UnlimitEnergy)
                {
                    unlimitedTime += rewardItems[i].count;
                    isHaveUnlimiteEnergyItem = true;
                }
            }
            if (isHaveUnlimiteEnergyItem)
            {
                MonoSingleton<EnergyManager>.instance.BuyUnlimitedEnergy(unlimitedTime);
            }
            // The batch is copied and then cleared, so the request works on a snapshot and Update
            // cannot send the same items again.
            List<ItemInfo> tempRewards = new List<ItemInfo>(rewardItems);
            rewardItems.Clear();
            // The coroutine runs on PVPProxyManager and passes true as the first argument, whereas
            // the other send methods pass false.
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.GetKeyBoxReward(true, tempRewards, (List<ItemInfo> items, List<InventoryItem> inventoryItems) =>
            {              
                StartCoroutine(StartUpdateUserProfile(items, inventoryItems));
                MonoSingleton<LoadingManager>.instance.HideLoading();
                TutorialConditions.IsTutorialRewardBoxGet = true;
                if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
                {
                    RewardSystemController.instance.isFinishKeyRewardTutorial = true;
                }
                if (onFinish != null)
                {
                    onFinish();
                }
            }));
        }
        else
        {
            if(onFinish != null)
            {
                onFinish();
            }
        }
        // This coroutine ends after one frame without waiting for the server; onFinish runs from
        // the callback instead.
        yield return 0;
    }

    public IEnumerator GetBoxReward(Callback onFinish)
    {
        if (rewardItems.Count > 0)
        {
            long unlimitedTime = 0;
            bool isHaveUnlimiteEnergyItem = false;
            for (int i = 0; i < rewardItems.Count; i++)
            {
                if (rewardItems[i].type == ItemType.UnlimitEnergy)
                {
                    unlimitedTime += rewardItems[i].count;
                    isHaveUnlimiteEnergyItem = true;
                }
            }
            if (isHaveUnlimiteEnergyItem)
            {
                MonoSingleton<EnergyManager>.instance.BuyUnlimitedEnergy(unlimitedTime);
            }

            // This method does not clear rewardItems itself. When Update calls it, StartCoroutine
            // runs this code up to the first yield, so the copy is made before Update clears the
            // list.
            List<ItemInfo> tempRewards = new List<ItemInfo>();
            tempRewards.AddRange(rewardItems);
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.GetKeyBoxReward(false, tempRewards, (List<ItemInfo> items, List<InventoryItem> inventoryItems) =>
            {
                StartCoroutine(StartUpdateUserProfile(items, inventoryItems));
                TutorialConditions.IsTutorialRewardBoxGet = true;
                if (onFinish != null)
                {
                    onFinish();
                }
            }));
        }
        else
        {
            if(onFinish != null)
            {
                onFinish();
            }
        }
        yield return 0;
    }

    void Update()
    {
        // All four conditions must hold. During a tutorial, items wait until GetTutorialReward
        // sends them.
        if (isInitialize && !TutorialManager.instance.IsInTutorial && rewardItems.Count > 0 && Time.time - get_Reward_start >= get_Reward_Interval)
        {
            StartCoroutine(GetBoxReward(() => { Debug.Log("[KEY_REWARD]Success get box reward"); }));
            rewardItems.Clear();
        }
    }

    public void GetRewardItem(ItemInfo item)
    {
    }

    public IEnumerator GetReward(ItemInfo rewardItem, Callback onFinish)
    {
        if (rewardItem != null)
        {
            // Stays true until the server callback for this single item arrives.
            isGettingReward = true;
            long unlimitedTime = 0;
            bool isHaveUnlimiteEnergyItem = false;
            if (rewardItem.type == ItemType.UnlimitEnergy)
            {
                unlimitedTime += rewardItem.count;
                isHaveUnlimiteEnergyItem = true;
            }
            if (isHaveUnlimiteEnergyItem)
            {
                MonoSingleton<EnergyManager>.instance.BuyUnlimitedEnergy(unlimitedTime);
            }
            List<ItemInfo> rewardList = new List<ItemInfo>();
            rewardList.Add(rewardItem);
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.GetKeyBoxReward(false, rewardList, (List<ItemInfo> items, List<InventoryItem> inventoryItems) =>
            {
                isGettingReward = false;
                StartCoroutine(StartUpdateUserProfile(items, inventoryItems));
                // Only the "PowerCard_1" reward during a tutorial marks the key tutorial done and
                // uploads that status.
                if (MonoSingleton<TutorialManager>.instance.IsInTutorial && rewardItem.id == "PowerCard_1")
                {
                    TutorialConditions.IsTutorialRewardBoxGet = true;
                    RewardSystemController.instance.isFinishKeyRewardTutorial = true;
                    MonoSingleton<PVPProxyManager>.instance.UploadKeyTutorialStatus(true, () => { Debugger.Log("[KeyReward]Update status finish"); });
                }
                if (onFinish != null)
                {
                    onFinish();
                }
            }));
        }
        else
        {
            if (onFinish != null)
            {
                onFinish();
            }
        }
        yield return 0;
    }

    private IEnumerator StartUpdateUserProfile(List<ItemInfo> items, List<InventoryItem> inventoryItems)
    {
        // Listeners are added before the profile update so unlock events raised while items are
        // applied are captured. They are removed one frame later.
        EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
        UserProfileManager.instance.UpdateItems(items);
        UserProfileManager.instance.UpdateInventory(inventoryItems);
        // Items and inventory are applied first, then saved in one call.
        UserProfileManager.instance.Save();
        yield return 0;
        EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
        EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
    }

    public void OnClickWatchAD()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");

        AudioManager.Instance.StopBGM();

        MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
        MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
        // The callbacks are set before ShowAd so that its result reaches OnShowAdSuccess or
        // OnShowAdFailed.
        MonoSingleton<AdvertisementManager>.instance.ShowAd("getMoreKeyVideo");
    }

    public void OnClickBuyKey(int gemCost)
    {
        // With too few gems only a hint is shown, and no request is made.
        if (UserProfile.current.gameInfo.gem < gemCost)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"), 1, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f);
        }
        else
        {
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.BuyKeyReward(gemCost,                
                (int s) =>
                {
                    // The int from the server callback is passed straight to UpdateGem.
                    UserProfileManager.instance.UpdateGem(s);
                    // Later AddReward logs in this session report "gem" as the key source.
                    key_from = "gem";
                    MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening").AddKeys(BoxRewardPoolConfig.addKeysByGem);
                    MonoSingleton<LoadingManager>.instance.HideLoading();
                    string extraData = "buy_key_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
                    MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                        "player", true,
                        AnalyticsLogger.EContext.KEY_REWARD, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.GAME,
                        MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId, null,
                        "key", false,
                        "key", "key", BoxRewardPoolConfig.addKeysByGem, extraData, string.Empty);
                }));
        }
    }

    /// <summary>
    /// Restores the menu music that OnClickWatchAD stopped, then grants the ad key amount to the
    /// dialog.
    /// </summary>
    void OnShowAdSuccess(string placementId, object customArgs)
    {
        Debugger.Log("OnAdsFinished()");
        AudioManager.Instance.PlayBGM("m_menu", 1f, true, true);
        key_from = "ad";
        MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogBoxOpening>("UIDialogBoxOpening").AddKeys(BoxRewardPoolConfig.addKeysByAD);
    }

    void OnShowAdFailed(string placementId, object customArgs)
    {
        Debugger.Log("OnAdsFailed()");
        // On failure the music is restored but no keys are added and key_from is unchanged.
        AudioManager.Instance.PlayBGM("m_menu", 1f, true, true);
    }  

    private void OnDobbleUnlocked(EventBase eb)
    {
        // The event value is cast to string, and an id is added only once even if the unlock fires
        // repeatedly.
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
}
