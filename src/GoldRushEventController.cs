/*
 * Runs the client side of a timed event: it finds the event template whose time window contains
 * the server time, asks EventProxyManager to fetch status or claim rewards through coroutines, and
 * reacts when the proxy raises its completion events. Each request method starts a coroutine and
 * then subscribes a handler, and each handler removes itself from that proxy event. The status
 * handler fills GRStatusInfo, building an empty one when the server has none, then refreshes the
 * scene, the hint flags and onFinishGetBoxState. The reward handlers look up the new status by
 * GRStatusInfo.id, so a status fetch must finish first, and they update the profile and analytics.
 * It also builds local notifications for an event's start and for two hours before its end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GoldRushEventController : MonoSingleton<GoldRushEventController>
{
    private UISceneEventGoldRush _uiSceneGoldRush = null;
    /// <summary>
    /// The getter fetches the scene component from UIManager by name on every access, so it
    /// reflects whatever scene is currently registered.
    /// </summary>
    public UISceneEventGoldRush uiSceneGoldRush { 
        get {
            return MonoSingleton<UIManager>.instance.GetUIComponent<UISceneEventGoldRush>("UISceneEventGoldRush");
        }
        set {
            _uiSceneGoldRush = value;
        }
    }

    /// <summary>
    /// Static, so it is shared across instances; the status handler sets it to true when the
    /// current round is finished but its box reward is not yet collected.
    /// </summary>
    public static bool IsHaveOpenBoxPrompt = false;

    /// <summary>
    /// Null until the first status response arrives; the reward handlers read its id to find the
    /// new status.
    /// </summary>
    public GoldRushEventStatusInfo GRStatusInfo { get; set; }
    public GoldRushEventTemplateInfo _GREventInfo;
    /// <summary>
    /// Every read rescans all templates against server time and overwrites _GREventInfo, so the
    /// value can become null once the window closes, even between two reads in one handler.
    /// </summary>
    public GoldRushEventTemplateInfo GREventInfo { 
        get {
            GoldRushEventTemplateInfo info = null;
            _GREventInfo = GetActiveGoldRushInfo(out info);
            return _GREventInfo;
        }
        set {
            _GREventInfo = value;
        }
    }

    /// <summary>
    /// Called by the status handler with (box prompt, task prompt); it gets (false, false) when no
    /// event is in its window.
    /// </summary>
    public Callback<bool, bool> onFinishGetBoxState;

    void OnEnable()
    {
        GoldRushEventTemplateInfo tmp = null;
        GREventInfo = GetActiveGoldRushInfo(out tmp);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Only templates flagged isActive count, and the window bounds are strict: at exactly
    /// beginTime a template is neither running nor upcoming. When several match, the last one
    /// enumerated wins for both outputs, so comingActive is not necessarily the soonest. Example:
    /// server time 1000, template A spans 900 to 2000 and B begins at 1500; A is returned and B
    /// goes to comingActive.
    /// </summary>
    public GoldRushEventTemplateInfo GetActiveGoldRushInfo(out GoldRushEventTemplateInfo comingActive)
    {
        comingActive = null;
        GoldRushEventTemplateInfo activeEventInfo = null;
        foreach (var eve in GoldRushEventDataManager.instance.EventInfos)
        {
            if (eve.Value.isActive)
            {
                if (TimeManager.instance.serverStampSeconds > eve.Value.beginTime && TimeManager.instance.serverStampSeconds < eve.Value.endTime)
                {
                    activeEventInfo = eve.Value;
                }
                else if (TimeManager.instance.serverStampSeconds < eve.Value.beginTime)
                {
                    comingActive = eve.Value;
                }
            }
        }
        if (activeEventInfo != null)
        {
            Debugger.Log("[GoldRush]Current active event id:" + activeEventInfo.id);
        }
        return activeEventInfo;
    }

    private bool isHideLoading = false;
    /// <summary>
    /// isHideLoad is stored in a field that all three handlers read; when it is true, neither the
    /// loading layout nor the scene is touched, though hints and the callback still update.
    /// </summary>
    public void StartGetStatus(bool isHideLoad = false)
    {
        isHideLoading = isHideLoad;
        // The coroutine runs on EventProxyManager, so its lifetime follows that object rather than
        // this one.
        MonoSingleton<EventProxyManager>.instance.StartCoroutine(MonoSingleton<EventProxyManager>.instance.StartGetGRStatus());
        MonoSingleton<EventProxyManager>.instance.onFinishGetStatus += OnFinishGetGRStatus;
        if(!isHideLoading)
        {
            // Progress is reset to 0 before the layout is shown, then aimed at 90; the status
            // handler completes it to 100.
            uiSceneGoldRush.uiLayoutGoldRushLoading.SetTargetProgress(0);
            uiSceneGoldRush.uiLayoutGoldRushLoading.gameObject.SetActive(true);

            uiSceneGoldRush.uiLayoutGoldRushLoading.SetTargetProgress(90);
            MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
        }
    }

    /// <summary>
    /// Shows the global loading overlay; OnFinishGetActionReward hides it.
    /// </summary>
    public void StartGetTaskReward(string eventID, int roundID, int taskID)
    {
        MonoSingleton<EventProxyManager>.instance.StartCoroutine(MonoSingleton<EventProxyManager>.instance.StartGetGRActionReward(eventID, roundID, taskID));
        MonoSingleton<EventProxyManager>.instance.onFinishGetActionReward += OnFinishGetActionReward;
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
    }

    /// <summary>
    /// A 1-based round number; RunOpenRoundReward uses it as curOpenBoxRound - 1 to pick the
    /// round's box reward.
    /// </summary>
    private int curOpenBoxRound = 0;
    public void StartGetRoundReward(string eventID, int roundID)
    {
        curOpenBoxRound = roundID;
        MonoSingleton<EventProxyManager>.instance.StartCoroutine(MonoSingleton<EventProxyManager>.instance.StartGetGRRoundReward(eventID, roundID));
        MonoSingleton<EventProxyManager>.instance.onFinishGetRoundReward += OnFinishGetRoundReward;
        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
    }

    /// <summary>
    /// Picks the soonest start among active templates that have not begun yet; a beginTime equal to
    /// server time is kept. The date is local now plus the server-side delay, e.g. beginTime 5000
    /// at server time 2000 schedules it 3000 seconds from now.
    /// </summary>
    public bool GetLocalNotificationGoldRushEventBegins(out NotificationInfo notification)
    {
        notification = null;

        List<GoldRushEventTemplateInfo> eventInfos = new List<GoldRushEventTemplateInfo>();
        foreach(var eve in GoldRushEventDataManager.instance.EventInfos)
        {
            if (!eve.Value.isActive || (eve.Value.beginTime < TimeManager.instance.serverStampSeconds))
                continue;

            eventInfos.Add(eve.Value);
        }

        if (eventInfos.Count <= 0)
            return false;

        eventInfos.Sort((GoldRushEventTemplateInfo a, GoldRushEventTemplateInfo b) => { return a.beginTime.CompareTo(b.beginTime); });

        GoldRushEventTemplateInfo goldRushInfo = eventInfos[0];


        notification = new NotificationInfo();
        notification.title = string.Empty;
        notification.message = LocalizationManager.Get("LOC_PN_GOLDRUSH_START");

        notification.date = System.DateTime.Now.Add(System.TimeSpan.FromSeconds(goldRushInfo.beginTime - TimeManager.instance.serverStampSeconds));

        return true;
    }

    /// <summary>
    /// Skips templates with two hours (7200 s) or less left and picks the earliest end. Only
    /// endTime is checked, so events that have not started can be chosen. Example: endTime 20000 at
    /// server time 10000 gives 10000 - 7200 = 2800 seconds from now.
    /// </summary>
    public bool GetLocalNotificationlnGoldRushEventEndsInTwoHours(out NotificationInfo notification)
    {
        notification = null;

        List<GoldRushEventTemplateInfo> eventInfos = new List<GoldRushEventTemplateInfo>();
        foreach(var eve in GoldRushEventDataManager.instance.EventInfos)
        {
            if (!eve.Value.isActive || (eve.Value.endTime - TimeManager.instance.serverStampSeconds <= 2 * 60 * 60))
                continue;

            eventInfos.Add(eve.Value);
        }

        if (eventInfos.Count <= 0)
            return false;

        eventInfos.Sort((GoldRushEventTemplateInfo a, GoldRushEventTemplateInfo b) => { return a.endTime.CompareTo(b.endTime); });

        GoldRushEventTemplateInfo goldRushInfo = eventInfos[0];


        notification = new NotificationInfo();
        notification.title = string.Empty;
        notification.message = LocalizationManager.Get("LOC_PN_GOLDRUSH_END");

        notification.date = System.DateTime.Now.Add(System.TimeSpan.FromSeconds(goldRushInfo.endTime - TimeManager.instance.serverStampSeconds - 2 * 60 * 60));

        return true;
    }

    void OnFinishGetGRStatus(Dictionary<string, GoldRushEventStatusInfo> status)
    {
        Debugger.Log("[GOLD RUSH]get Gold rush Status sucess");
        MonoSingleton<EventProxyManager>.instance.onFinishGetStatus -= OnFinishGetGRStatus;
        // The timing is read from the loading layout's stopwatch and logged as server sync time
        // before the overlay is hidden.
        if (!isHideLoading)
        {
            uiSceneGoldRush.uiLayoutGoldRushLoading.SetTargetProgress(100);
            double timeValue = uiSceneGoldRush.uiLayoutGoldRushLoading.watch.Elapsed.TotalSeconds;
            Debugger.Log(string.Format("<color=yellow>[Track]From Event to GoldRush sever sync time {0:F2} seconds</color>", timeValue));
            MonoSingleton<AnalyticsLogger>.instance.LogLoadingTime(
                    AnalyticsLogger.EScreenType.EVENT,
                    AnalyticsLogger.EScreenType.EVENT_GOLDRUSH,
                    AnalyticsLogger.ELoadingType.server_sync,
                    timeValue);

            MonoSingleton<LoadingManager>.instance.HideLoading();
        }
        // This read recomputes the template from server time, so an event that has ended since the
        // request clears both hints and returns.
        if (GREventInfo == null)
        {
            Debugger.Log("[GOLD RUSH]Not Active GoldRush Event");
            if (onFinishGetBoxState != null)
                onFinishGetBoxState(false, false);

            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushBox, false);
            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, false);

            return;
        }
        GoldRushEventStatusInfo eventStatus = null;
        // The status dictionary is keyed by event id.
        if (status.TryGetValue(GREventInfo.id, out eventStatus))
        {
            Debugger.Log("[GOLD RUSH]event status round:" + eventStatus.currentRound);
            GRStatusInfo = eventStatus;
        }
        else
        {
            // Builds an empty status shaped like the template, one round per template round and
            // one task per template task, so the indexing below lines up with the template.
            GRStatusInfo = new GoldRushEventStatusInfo();
            Debugger.Log("[GOLD RUSH]construct event status round:" + GRStatusInfo.currentRound);
            for (int i = 0; i < GREventInfo.rounds.Count; i++)
            {
                GoldRushEventRoundStatusInfo roundStatus = new GoldRushEventRoundStatusInfo();
                GRStatusInfo.rounds.Add(roundStatus);
                for (int j = 0; j < GREventInfo.rounds[i].tasks.Count; j++)
                {
                    GoldRushEventTaskStatusInfo taskStatus = new GoldRushEventTaskStatusInfo();
                    GRStatusInfo.rounds[i].tasks.Add(taskStatus);
                }
            }
        }
        
        if (GRStatusInfo != null)
        {
            GoldRushEventRoundStatusInfo curRoundStatus = null;
            GoldRushEventRoundTemplateInfo curRoundInfo = null;
            // currentRound is 1-based; values above the round count are clamped to the last round.
            // Example: with 3 rounds and a server value of 4, it becomes 3 and both lists are read
            // at index 2.
            if (GRStatusInfo.currentRound > GREventInfo.rounds.Count)
            {
                GRStatusInfo.currentRound = GREventInfo.rounds.Count;
            }
            curRoundInfo = GREventInfo.rounds[GRStatusInfo.currentRound - 1];
            curRoundStatus = GRStatusInfo.rounds[GRStatusInfo.currentRound - 1];
            if (!isHideLoading)
            {
                uiSceneGoldRush.SetEventIsFinish(GRStatusInfo.finished);
                uiSceneGoldRush.InitGoldRush(curRoundInfo, curRoundStatus, GREventInfo.rounds.Count);
                uiSceneGoldRush.InitRemainTime(GREventInfo.endTime - TimeManager.instance.serverStampSeconds);
            }

            // The box prompt means the round is finished and its reward is unclaimed; the task
            // prompt means at least one task is finished and unclaimed.
            bool isHaveBoxPrompt = (curRoundStatus.finished && !curRoundStatus.gotReward);
            bool isHaveTaskPrompt = false;
            foreach (var task in curRoundStatus.tasks)
            {
                if (task.finished && !task.gotReward)
                {
                    isHaveTaskPrompt = true;
                    break;
                }
            }

            IsHaveOpenBoxPrompt = isHaveBoxPrompt;
            if (onFinishGetBoxState != null)
                onFinishGetBoxState(isHaveBoxPrompt, isHaveTaskPrompt);

            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushBox, isHaveBoxPrompt);
            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, isHaveTaskPrompt);
        }
    }

    /// <summary>
    /// Needs GRStatusInfo from an earlier status fetch, and reuses isHideLoading from the last
    /// StartGetStatus call to decide whether to refresh the scene.
    /// </summary>
    void OnFinishGetActionReward(List<ItemInfo> items, Dictionary<string, GoldRushEventStatusInfo> status)
    {
        MonoSingleton<EventProxyManager>.instance.onFinishGetActionReward -= OnFinishGetActionReward;
        GoldRushEventStatusInfo eventStatus = null;
        // The overlay is hidden before the lookup, so it closes even when the response lacks this
        // event's status.
        MonoSingleton<LoadingManager>.instance.HideLoading();
        if (status.TryGetValue(GRStatusInfo.id, out eventStatus))
        {
            GRStatusInfo = eventStatus;

            GoldRushEventRoundTemplateInfo curRoundInfo = GREventInfo.rounds[GRStatusInfo.currentRound - 1];
            GoldRushEventRoundStatusInfo curRoundStatus = GRStatusInfo.rounds[GRStatusInfo.currentRound - 1];


            if (!isHideLoading)
                uiSceneGoldRush.InitGoldRush(curRoundInfo, curRoundStatus, GREventInfo.rounds.Count);
            bool isHaveTaskPrompt = false;
            foreach (var task in curRoundStatus.tasks)
            {
                if (task.finished && !task.gotReward)
                {
                    isHaveTaskPrompt = true;
                    break;
                }
            }
            UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushTask, isHaveTaskPrompt);
        }
        int gold = 0;
        foreach (var it in items)
        {
            switch (ItemTypeUtilty.GetType(it.id))
            {
                case ItemType.Unknown:
                    break;
                case ItemType.Gold:
                    // The gold item's count is treated as the new total, so the amount gained is
                    // that total minus the profile's gold before UpdateItems runs below. Example:
                    // profile 500, count 650, logged 150.
                    gold = it.count - UserProfile.current.gameInfo.gold;
                    break;
                case ItemType.Experience:
                    break;
                case ItemType.Energy:
                    break;
                case ItemType.Gem:
                    break;

                
                case ItemType.OnlineEnergy:
                    break;
                case ItemType.Dobble:
                    break;
                case ItemType.Power:
                    break;
                case ItemType.DobbleCard:
                    break;
                case ItemType.PowerCard:
                    break;
                case ItemType.Box:
                    break;
                case ItemType.Symbol:
					break;
                case ItemType.DuelPoint:
                    break;
                case ItemType.PVPStar:
                    break;
                default:
                    break;

            }
            AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GOLD_RUSH_TASK_FINISH;
            // Hour, minute, second and millisecond are joined without separators, e.g.
            // 14:05:09.030 gives "145930" after the account id.
            string zdkTransactionId = "goldrush_action_reward_" + UserProfile.current.account.id + "_" + System.DateTime.Now.Hour
                + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                "player",
                true,
                context,
                AnalyticsLogger.EItemFrom.REWARD,
                AnalyticsLogger.EItemTo.INVENTORY,
                null,
                null,
                ItemTypeUtilty.GetItemUni(it.id),
                false,
                ItemTypeUtilty.GetItemUni(it.id),
                ItemTypeUtilty.GetItemType(it.id).ToString(),
                gold,
                zdkTransactionId,
                string.Empty);
        }
        // Runs after the loop because the gold delta above must read the profile before it
        // changes.
        UserProfileManager.instance.UpdateItems(items);

        UserProfileManager.instance.Save();
    }

    /// <summary>
    /// Clears the box hint, starts the mail attachment fetch on PVPProxyManager, opens the box
    /// screen, then refreshes status and logs analytics.
    /// </summary>
    void OnFinishGetRoundReward(MailInfo mailInfo, Dictionary<string, GoldRushEventStatusInfo> status)
    {
        MonoSingleton<EventProxyManager>.instance.onFinishGetRoundReward -= OnFinishGetRoundReward;
        MonoSingleton<LoadingManager>.instance.HideLoading();

        UIHintController.instance.SetHint(UIHintController.EEventHint.GoldRushBox, false);

        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetMailAttachMent(mailInfo));
        MonoSingleton<PVPProxyManager>.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;

        // Unity runs a coroutine up to its first yield immediately, so the box screen opens before
        // the status below is replaced; it relies on curOpenBoxRound set by StartGetRoundReward.
        StartCoroutine(RunOpenRoundReward(mailInfo));

        GoldRushEventStatusInfo eventStatus = null;
        if (status.TryGetValue(GRStatusInfo.id, out eventStatus))
        {
            GRStatusInfo = eventStatus;

            GoldRushEventRoundTemplateInfo curRoundInfo = GREventInfo.rounds[GRStatusInfo.currentRound - 1];
            GoldRushEventRoundStatusInfo curRoundStatus = GRStatusInfo.rounds[GRStatusInfo.currentRound - 1];
            if (!isHideLoading)
            {
                uiSceneGoldRush.InitGoldRush(curRoundInfo, curRoundStatus, GREventInfo.rounds.Count);
                uiSceneGoldRush.SetEventIsFinish(GRStatusInfo.finished);
            }
        }

        MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, 
            AnalyticsLogger.EContext.GOLD_RUSH_ROUND_FINISH, AnalyticsLogger.EGachaSource.GOLD_RUSH_ROUND, string.Empty);

        AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GOLD_RUSH_ROUND_FINISH;
        // One transaction id is shared by every attachment of this round reward.
        string zdkTransactionId = "goldrush_round_reward_" + UserProfile.current.account.id + "_" + System.DateTime.Now.Hour
            + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;
        foreach (ItemInfo it in mailInfo.attachements)
        {
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop(
                "player",
                true,
                context,
                AnalyticsLogger.EItemFrom.REWARD,
                AnalyticsLogger.EItemTo.INVENTORY,
                null,
                null,
                ItemTypeUtilty.GetItemUni(it.id),
                false,
                ItemTypeUtilty.GetItemUni(it.id),
                ItemTypeUtilty.GetItemType(it.id).ToString(),
                it.count,
                zdkTransactionId,
                string.Empty);
        }
    }

    /// <summary>
    /// Opens the box scene and picks the animation from the first reward of round curOpenBoxRound:
    /// that id is mapped by ShopDataManager to a box key, whose boxOpenType string must name a
    /// UIControlBox.EBoxType member, or Enum.Parse throws. It finishes in one step.
    /// </summary>
    private IEnumerator RunOpenRoundReward(MailInfo mailInfo)
    {
        UISceneOpenBox uiOpenBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox", null);
        uiOpenBox.BoxType = UISceneOpenBox.EBoxType.GoldRushEventBox;
        string boxID = GREventInfo.rounds[curOpenBoxRound - 1].rewards[0].id;
        string boxType = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(boxID)].boxOpenType;
        uiOpenBox.Init(mailInfo.attachements,
            (UIControlBox.EBoxType)System.Enum.Parse(typeof(UIControlBox.EBoxType), boxType));
        
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.EVENT_GOLDRUSH,
            AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
            AnalyticsLogger.ENavActionType.NA,
            AnalyticsLogger.EScreenContextType.NA,
            AnalyticsLogger.EScreenSubScreen.NA);
        yield break;
    }

    /// <summary>
    /// Writes the fetched items and inventory into the profile and saves; it runs whenever
    /// PVPProxyManager raises the event, independently of the box screen.
    /// </summary>
    void OnFinishGetMailAttachment(List<ItemInfo> items, List<InventoryItem> inventoryItems)
    {
        MonoSingleton<PVPProxyManager>.instance.onFinishGetMailAttachment -= OnFinishGetMailAttachment;
        UserProfileManager.instance.UpdateItems(items);
        UserProfileManager.instance.UpdateInventory(inventoryItems);
        UserProfileManager.instance.Save();
    }
}
