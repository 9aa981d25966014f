/*
 * Tracks the player's energy in two ways. FixedUpdate grants one point per recharge-rate seconds
 * of server time, up to the lower of two configured caps, and keeps lastEnergyRechargeTime aligned
 * so partial progress carries over. Separately, an unlimited-energy end timestamp is kept in
 * PlayFab user data under "EnergyEndTime". Purchases read that value, extend it, upload it and
 * read it back, and while it lies in the future UseEnergy deducts nothing. Awake must run first to
 * load GameConfig, and StartWork seeds the recharge baseline from the loaded profile.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class EnergyManager : MonoSingleton<EnergyManager>
{
    /// <summary>
    /// Config values cached in Awake; the regeneration cap is the lower of _energyRechargeMax and
    /// _maxEnergy.
    /// </summary>
    int _energyRechargeMax;
    int _energyRechargeRate;
    int _energyFullNotificationBelow;
    int _maxEnergy;

    int _lastEnergy;
    /// <summary>
    /// In-memory copy of the profile's recharge baseline, used to measure elapsed seconds in
    /// FixedUpdate.
    /// </summary>
    long _lastRechargeTime;

    /// <summary>
    /// Seconds until the next regenerated point, or -1 while energy is at the cap.
    /// </summary>
    long _countDown;

    /// <summary>
    /// Server-second timestamp when unlimited energy ends; it is 0 when no stored value exists.
    /// </summary>
    private long energyEndTime;

    bool _paused;

    public event System.Action OnEnergyPurchased;

    void Awake()
    {
        // LoadXml must precede the GetValue calls, because GetValue throws when a key is absent
        // from the loaded map.
        GameConfig.LoadXml();
        _energyRechargeMax = GameConfig.GetValue<int>("EnergyRechargeMax");
        _energyRechargeRate = GameConfig.GetValue<int>("EnergyRechargeRate");
        _maxEnergy = GameConfig.GetValue<int>("EnergyMax");
        _energyFullNotificationBelow = GameConfig.GetValue<int>("no_energy_push_notification_below");
    }

    void Start()
    {
        UpdateLocalEnergyEndTime();
    }

    void FixedUpdate()
    {
        // Nothing runs until a profile is loaded, so StartWork has to be called before
        // regeneration begins.
        if (UserProfile.current == null)
            return;

        long curTime = TimeManager.instance.serverStampSeconds;

        long tempSeconds = curTime - _lastRechargeTime;

        int max = Mathf.Min(_maxEnergy, _energyRechargeMax);

        // While energy is at or above the cap, the baseline follows the current time, so time
        // spent full never turns into stored points.
        if (UserProfile.current.gameInfo.energy >= max)
        {
            UserProfile.current.gameInfo.lastEnergyRechargeTime = curTime;
            _lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;
            _countDown = -1;
            return;
        }
        // _energyRechargeRate must be positive. With a rate of 300 and 750 seconds elapsed, change
        // is 2 and remainder is 150.
        long change = tempSeconds / _energyRechargeRate;
        long remainder = tempSeconds % _energyRechargeRate;

        int newEnergy = UserProfile.current.gameInfo.energy;
        newEnergy = Mathf.Min(newEnergy + (int)change, max);

        if (newEnergy != UserProfile.current.gameInfo.energy)
        {
            Debugger.Log(string.Format("<color=green>paseed {0} seconds, energy: +{1}</color>", tempSeconds, change));

            // The transaction id appends the local clock's hour, minute, second and millisecond
            // with no separators.
            string transactionId = "refill_energy_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
            MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.TIME, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, null, null, "energy", false, "energy", "energy", (float)change, transactionId, string.Empty);

            UserProfileManager.instance.UpdateEnergy(newEnergy);

            if (newEnergy >= Mathf.Min(_maxEnergy, _energyRechargeMax))
            {
                UserProfile.current.gameInfo.lastEnergyRechargeTime = curTime;

                _lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

                _countDown = -1;
            }
            else
            {
                // The baseline is moved back by the remainder so partial progress is kept. In the
                // example above it becomes now minus 150, and the countdown becomes 300 - 150 =
                // 150.
                UserProfile.current.gameInfo.lastEnergyRechargeTime = curTime - remainder;

                _lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

                _countDown = _energyRechargeRate + UserProfile.current.gameInfo.lastEnergyRechargeTime - curTime;
            }
        }
        else
        {
            // No whole point has passed yet, so the countdown is the rate minus the seconds since
            // the profile's stored baseline.
            _countDown = _energyRechargeRate + UserProfile.current.gameInfo.lastEnergyRechargeTime - curTime;
        }
    }

    /// <summary>
    /// The extension completes asynchronously once GetUserData returns, but energy is filled to
    /// _maxEnergy without a hint and the event fires right away.
    /// </summary>
    public void BuyUnlimitedEnergy(long interval)
    {
        UpdateLocalEnergyEndTime(interval);
        AddRewardEnergy(_maxEnergy, false);

        if (OnEnergyPurchased != null)
        {
            OnEnergyPurchased();
        }
    }

    /// <summary>
    /// The interval travels as PlayFab custom data (a boxed long), which OnGetUserDataSuccess turns
    /// back into a number through ToString and long.Parse.
    /// </summary>
    private void UpdateLocalEnergyEndTime(long addInterval)
    {
        Debugger.Log("UpdateLocalEnergyEndTime with interval = " + addInterval);

        GetUserDataRequest request = new GetUserDataRequest() { Keys = new List<string>() { "EnergyEndTime" } };

		PlayFab.PlayFabClientAPI.GetUserData(request, OnGetUserDataSuccess, OnGetUserDataError, (object)addInterval);
    }

    public void UpdateLocalEnergyEndTime()
    {
        Debugger.Log("UpdateLocalEnergyEndTime without interval");

        // A null custom-data value tells OnGetUserDataSuccess to adopt the stored end time without
        // extending it.
        GetUserDataRequest request = new GetUserDataRequest() { Keys = new List<string>() { "EnergyEndTime" } };

		PlayFab.PlayFabClientAPI.GetUserData(request, OnGetUserDataSuccess, OnGetUserDataError, null);
    }

    private void UploadEnergyEndTime(long newEndTime)
    {
        UpdateUserDataRequest request = new UpdateUserDataRequest();
        request.Data = new Dictionary<string, string>();
        request.Data["EnergyEndTime"] = newEndTime.ToString();

		// On success, OnResult reads the value back, so energyEndTime ends up matching what was
		// stored.
		Dobble.Net.PlayFabImpl.Game.SafePlayFabClientAPI.UpdateUserData(request, OnResult, OnError, null);
    }

	private void OnResult(UpdateUserDataResult result)
    {        
        UpdateLocalEnergyEndTime();
    }

	private void OnError(PlayFabError error)
    {
    }

    /// <summary>
    /// There are four cases, depending on whether the key is stored and whether an interval came
    /// with the request. Only the cases that carry an interval upload a new value and show the
    /// purchase hint.
    /// </summary>
    private void OnGetUserDataSuccess(GetUserDataResult result)
    {
        long currentStamp = TimeManager.instance.serverStampSeconds;

        if(result.Data.ContainsKey("EnergyEndTime"))
        {
            var oldEndTimes = result.Data["EnergyEndTime"].Value;
            
            // long.Parse throws if the stored string is not an integer.
            long oldEndTime = long.Parse(oldEndTimes);

            if (result.CustomData != null)
            {
                var jsonStr = result.CustomData.ToString();
                long interval = long.Parse(jsonStr);
                
                // This checks the in-memory end time, not oldEndTime. If the window has lapsed or
                // was never set, the new window starts now. Otherwise it is appended: an old end
                // of now+600 with an interval of 3600 becomes now+4200.
                if (GetUnlimtedEnergyTimeLeft() == -1)
                {
                    energyEndTime = currentStamp + interval;
                }
                else
                {
                    energyEndTime = oldEndTime + interval;
                }
                
                UploadEnergyEndTime(energyEndTime);

                if (MonoSingleton<GlobalUIHint>.instance.isInit)
                {
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_UNLIMITED_ENERGY_BUY_MSG"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f);               
                }
            }
            else
            {
                energyEndTime = oldEndTime;
            }
        }
        else
        {
            if (result.CustomData != null)
            {
                var jsonStr = result.CustomData.ToString();
                long interval = long.Parse(jsonStr);

                energyEndTime = currentStamp + interval;//the first time

                UploadEnergyEndTime(energyEndTime);

                if (MonoSingleton<GlobalUIHint>.instance.isInit)
                {
                    MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_UNLIMITED_ENERGY_BUY_MSG"), 2, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f);               
                }
            }
            else
            {
                // With no stored key and no purchase, 0 makes GetUnlimtedEnergyTimeLeft return -1.
                energyEndTime = 0;
            }
        }
    }

    private void OnGetUserDataError(PlayFabError error)
    {
    }

    /// <summary>
    /// Returns the remaining seconds, or -1 once the end time is reached or passed; it never
    /// returns 0.
    /// </summary>
    public long GetUnlimtedEnergyTimeLeft()
    {
        long currentStamp = TimeManager.instance.serverStampSeconds;

        long diff_seconds = energyEndTime - currentStamp;

        if (diff_seconds > 0)
            return diff_seconds;

        return -1;
    }

    void OnApplicationPause(bool pause)
    {
        if(!pause && Application.loadedLevelName == "MainScenes")
        {
            // On resume in the "MainScenes" level only, server time is fetched again and
            // TimeManager is re-initialized. After that, any pending IAP arguments trigger restore
            // validation behind a loading screen.
            MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.GetServerTime(new Callback<long>(
                    (s) =>
                    {
                        TimeManager.instance.Initialize(s);

                        Debugger.Log("IAPManager.instance.previousArgs = "+ MonoSingleton<IAPManager>.instance.previousArgs);
                        Debugger.Log("UserProfile.current.gameInfo.restoreProductInfo.receiptjson = " + UserProfile.current.gameInfo.restoreProductInfo.receiptjson);

                        if(MonoSingleton<IAPManager>.instance.previousArgs != null)
                        {
                            MonoSingleton<IAPManager>.instance.RestoreValidate();
                            MonoSingleton<LoadingManager>.instance.ShowLoading();
                        }
                    }
           )));
        }
    }

    /// <summary>
    /// Get local notification (we need to push when energy is full)
    /// </summary>
    /// <param name="notification"></param>
    /// <returns></returns>
    public bool GetLocalNotificationEnergyIsFull(out NotificationInfo notification)
    {
        // The notification stays null whenever false is returned.
        notification = null;

        if (UserProfile.current == null
            || !MonoSingleton<LoginManager>.instance.loaded
            || !TimeManager.instance.initialized)
            return false;

        int energy = UserProfile.current.gameInfo.energy;
        long lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

        // The notification is built only when energy is below both the recharge cap and the
        // notification threshold. This check uses _energyRechargeMax, not the lower of the two
        // caps.
        if (energy < _energyRechargeMax && energy < _energyFullNotificationBelow)
        {
            long currentTime = TimeManager.instance.serverStampSeconds;
            long accumeTime = currentTime - lastRechargeTime;
            Debugger.Log(string.Format("Recharge accumeTime {0}", accumeTime));

            // For example, with a cap of 20, energy 15 and a rate of 300, 1500 seconds are needed.
            // If 100 seconds have already accumulated, full energy comes 1400 seconds from now.
            long SecondNeedRecharge = (_energyRechargeMax - energy) * _energyRechargeRate;
            long repaireTime = SecondNeedRecharge - accumeTime;
            Debugger.Log(string.Format("Recharge To Max {0} seconds", repaireTime));

            notification = new NotificationInfo();
            notification.title = string.Empty;
            notification.message = LocalizationManager.Get("LOC_PN_APFULL");
            // The delay is computed from server time but added to the local clock, because
            // notifications are scheduled on the device.
            notification.date = System.DateTime.Now.AddSeconds((int)repaireTime);

            return true;
        }

        return false;
    }

    void OnDestroy()
    {
    }

    public long GetRechargeCountdown()
    {
        return _countDown;
    }

    public void StartWork()
    {
        // StartWork dereferences the profile directly, so it must only be called after login has
        // loaded one.
        _lastEnergy = _maxEnergy;
        _lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

        MonoSingleton<LocalNotificationManager>.instance.CancelNotification(1001);

        // Running one tick immediately brings the energy and countdown up to date without waiting
        // for the next physics step.
        FixedUpdate();
    }

    public void UseEnergy(int used)
    {
        // A non-positive amount, or more than the player holds, does nothing at all, not even the
        // mission update.
        if (used <= 0 || UserProfile.current.gameInfo.energy < used)
            return;

        if (used > 0)
        {
            List<string> allMissionCompleted = new List<string>();
            // The daily mission is credited before the unlimited check, so it still counts during
            // an unlimited window.
            MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.use_x_energy, DailyMissonController.ECompareType.None, 0, "-1", 1, allMissionCompleted, true);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(allMissionCompleted);
            MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
        }


        // During an unlimited window, energy is neither deducted, saved nor synced.
        if (energyEndTime > TimeManager.instance.serverStampSeconds)
            return;

        UserProfileManager.instance.ModifyEnergy(-used);

        UserProfileManager.instance.Save();

        StartCoroutine(StartSyncEnergy());
    }

    /// <summary>
    /// Sends the energy value read when the coroutine starts. A failure is only logged and is not
    /// retried.
    /// </summary>
    public IEnumerator StartSyncEnergy()
    {
        Dobble.Net.SyncDataParameter sdParam = new Dobble.Net.SyncDataParameter();
        sdParam.energy = UserProfile.current.gameInfo.energy;

        var api = Dobble.Net.NetAPI.GetAPI<Dobble.Net.ISyncDataAPI>();
        var result = api.Execute(sdParam);
        yield return StartCoroutine(result);
        if (result.hasError)
        {
            Debugger.Log(string.Format("<color=red>sync energy failed!</color>"));
            yield break;
        }

        Debugger.Log(string.Format("<color=green>sync energy success!</color>"));
    }


    public void AddEnergy(int addNum)
    {
        // Skipped once energy reaches _maxEnergy, but the sum is not clamped. This method neither
        // saves nor syncs.
        if (addNum <= 0 || UserProfile.current.gameInfo.energy >= _maxEnergy)
            return;

        UserProfileManager.instance.ModifyEnergy(addNum);

        Debugger.Log(string.Format("<color=green>energy add: {0}</color>", addNum));
    }

    public void AddRewardEnergy(int addNum, bool isShowHint = true)
    {
        if (addNum <= 0)
            return;

        // Rewards clamp to _maxEnergy. With a max of 20, energy 18 plus 5 becomes 20 and the hint
        // shows; energy already above the max is lowered to it.
        if (UserProfile.current.gameInfo.energy + addNum >= _maxEnergy)
        {
            UserProfileManager.instance.UpdateEnergy(_maxEnergy);

            if (isShowHint)
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ENERGY_REFILL_FULL"), 1, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f);
            }
        }
        else
        {
            UserProfileManager.instance.ModifyEnergy(addNum);
        }

        StartCoroutine(StartSyncEnergy());

        Debugger.Log(string.Format("<color=green>energy add: {0}</color>", addNum));
    }

    public bool GetIsEnergyFull()
    {
        // Compares against _maxEnergy, not the regeneration cap that FixedUpdate uses.
        bool isEnergyFull = UserProfile.current.gameInfo.energy >= _maxEnergy;

        return isEnergyFull;
    }

    void CalculateMax()
    {
        if (UserProfile.current == null)
            return;

        int energy = UserProfile.current.gameInfo.energy;
        long lastRechargeTime = UserProfile.current.gameInfo.lastEnergyRechargeTime;

        if (energy < _energyRechargeMax)
        {
            long currentTime = TimeUtility.timeStampUTC;
            long accumeTime = currentTime - lastRechargeTime;
            Debugger.Log(string.Format("AT {0}", accumeTime));
            long SecondNeedRecharge = (_energyRechargeMax - energy) * _energyRechargeRate;
            long repaireTime = SecondNeedRecharge - accumeTime;
            Debugger.Log(string.Format("Recharge Max To {0} seconds", repaireTime));
        }
        else
        {
            Debugger.Log(string.Format("already max energy."));
        }
    }
}
