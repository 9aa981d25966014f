/*
 * Loads and saves the player's defensive dobble setup for AI PvP through PVPProxyManager.
 * GetDefendDobbleInfo and SetDefendDobbleInfo each subscribe a one-shot handler, show the loading
 * screen and start the request coroutine; the handler unsubscribes itself and hides the loading
 * screen. The fetched dobble and powers are stored in dobbleInBattleEquiped, which
 * SetDefendDobbleInfo later reads to build its request.
 */
using System.Collections.Generic;
using Dobble.Net;
using UnityEngine;

public class EquipDefendDobbleController : MonoSingleton<EquipDefendDobbleController> {

    private const string UI_EQUIP_DEFFEND_DOBBLE = "UISceneDefenseDobbleSetting";

	/// <summary>
	/// Shared state: filled by OnFinishGetAiPVPDefenseSetting and read by SetDefendDobbleInfo.
	/// </summary>
	private DobbleInBattleSet _dobbleInBattleEquiped = new DobbleInBattleSet();

    public DobbleInBattleSet dobbleInBattleEquiped
    {
        get
        {
            return _dobbleInBattleEquiped;
        }
        set
        {
            _dobbleInBattleEquiped = value;
        }
    }

    void Awake()
    {
    }

    public void OnDestroy()
    {
    }

    public void ShowUIEquipDefendDobble()
    {
        GetDefendDobbleInfo();
    }

    public void HideUIEquipDefendDobble()
    {

    }

    public void ShowUIDobbleCollect()
    {

    }

    public void HideUIDobbleCollect()
    {

    }

    #region webInfo
    public void GetDefendDobbleInfo()
    {
        // Subscribed before the coroutine starts so the handler is attached when the result
        // arrives.
        MonoSingleton<PVPProxyManager>.instance.onFinishGetAiPVPDefenseSetting += OnFinishGetAiPVPDefenseSetting;

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetDeffendSetting());
    }

    public void SetDefendDobbleInfo()
    {
        MonoSingleton <PVPProxyManager>.instance.onFinishSetAiPVPDefenseSetting += OnFinishSetAiPVPDefenseSetting;

        MonoSingleton<LoadingManager>.instance.ShowLoading();
        MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));


        List<string> dobbleList = new List<string>();

        // An empty dobbleID sends an empty dobble list rather than a list holding an empty string.
        if (!string.IsNullOrEmpty(dobbleInBattleEquiped.dobbleID))
        {
            dobbleList.Add(dobbleInBattleEquiped.dobbleID);
        }

        List<string> powerList = new List<string>();

        // Each slot value is a key into collectionPowerDic; an unknown key throws before the
        // request starts, with the loading screen already shown.
        foreach (var slot in dobbleInBattleEquiped.skillIdSlotDic)
        {
            powerList.Add(MonoSingleton<DobbleDataManager>.instance.collectionPowerDic[slot.Value].characterID);
        }

        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunSetDeffendSetting(dobbleList, powerList));
    }

    /// <summary>
    /// Sends the given lists directly, with no handler subscribed and no loading screen.
    /// </summary>
    public void StartDefenseSetting(List<string> dobbles, List<string> powers)
    {
        MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunSetDeffendSetting(dobbles, powers));
    }
    #endregion

    #region UI action
    private void OnClickEuip()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        SetDefendDobbleInfo();
    }

    private void OnClickClose()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1, false);
        HideUIEquipDefendDobble();
    }
    #endregion


    #region netCallBack
    void OnFinishSetAiPVPDefenseSetting(List<string> dobbleIds, List<string> powerIds, ErrorCode e)
    {
        MonoSingleton<PVPProxyManager>.instance.onFinishSetAiPVPDefenseSetting -= OnFinishSetAiPVPDefenseSetting;

        MonoSingleton<LoadingManager>.instance.HideLoading();
    }

    void OnFinishGetAiPVPDefenseSetting(List<string> dobbleIds, List<string> powerIds, ErrorCode e)
    {
        MonoSingleton<PVPProxyManager>.instance.onFinishGetAiPVPDefenseSetting -= OnFinishGetAiPVPDefenseSetting;

        MonoSingleton<LoadingManager>.instance.HideLoading();

        // Each id overwrites dobbleID, so only the last id in the list is kept.
        for (int i = 0; i < dobbleIds.Count; i++)
        {
            dobbleInBattleEquiped.dobbleID = dobbleIds[i];
        }

        for (int i = 0; i < powerIds.Count; i++)
        {
            // Slot i takes the i-th power id; slots beyond powerIds.Count keep their old values,
            // and an id missing from dobblePowerDictionary throws after the loading screen is
            // hidden.
            dobbleInBattleEquiped.skillIdSlotDic[i] = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerIds[i]];
        }

        DobbleCharacterProperty dobbleProperty;
        MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary.TryGetValue(MonoSingleton<EquipDefendDobbleController>.instance.dobbleInBattleEquiped.dobbleID, out dobbleProperty);
    }
    #endregion
}
