/*
 * Drives the arena's earn-box slot row. Assigning boxStatusInfoDic fills each slot cell, with key
 * N going to list entry N-1, and points each cell's click and accelerate callbacks at this
 * component. A box click either claims a ready box at once or opens an info dialog. The dialog's
 * button result starts an unlock, a gem-paid open, an ad-based speed-up or a free claim as
 * coroutines on PVPProxyManager. Each request subscribes a completion handler to a PVPProxyManager
 * event and shows the loading overlay; the handler unsubscribes itself, hides loading, stores the
 * returned status and refreshes one slot. curSlot and curOpenBoxIndex carry the latest click into
 * those handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UILayoutPVPBoxEarn : MonoBehaviour
{
	/// <summary>
	/// Dialog name passed to UIManager.Open; the result is cast to UIDialogArenaEarnBoxInfo.
	/// </summary>
	public const string UI_DIALOG_ARENA_BOX_INFO = "UIDialogEarnBoxInfo";
	
	/// <summary>
	/// Slot cells addressed by slot number minus one, so slot keys start at 1; a key of 0 or above
	/// the list count throws ArgumentOutOfRangeException.
	/// </summary>
	[SerializeField]
	private List<UIControlEarnBoxCell> uiEarnBoxs;

	/// <summary>
	/// Slot of the latest box click or accelerate click, read later by the ad callback and all
	/// three completion handlers.
	/// </summary>
	private int curSlot;
	private UIDialogArenaEarnBoxInfo _curBoxInfoDialog;
	private Dictionary<int, ArenaBoxEarnBoxStatusInfo> _boxStatusInfoDic;
	/// <summary>
	/// boxIndex of the clicked box; selects the battle box template for analytics and reward type,
	/// and 0 marks the tutorial box.
	/// </summary>
	private int curOpenBoxIndex = 1;
	/// <summary>
	/// Set by the boxID switch in OnFinishGetBattleBox and passed to the open-box scene; an
	/// unlisted boxID keeps the previous value.
	/// </summary>
	private UIControlBox.EBoxType curBoxType;
	/// <summary>
	/// Click guard: set at the start of OnClickbox and cleared on early exit, after the dialog is
	/// set up, when a reward claim finishes, or when a new status dictionary is assigned.
	/// </summary>
	private bool isTrigger = false;

	public Dictionary<int, ArenaBoxEarnBoxStatusInfo> boxStatusInfoDic
	{
		get
		{
			return _boxStatusInfoDic;
		}
		// Null is stored but binds nothing; otherwise only the keys present are rebound, so cells
		// for absent keys keep their earlier info.
		set
		{
			_boxStatusInfoDic = value;
			if (_boxStatusInfoDic == null)
			{
				return;
			}

			isTrigger = false;
			foreach(KeyValuePair<int, ArenaBoxEarnBoxStatusInfo> kvp in _boxStatusInfoDic)
			{
				uiEarnBoxs[kvp.Key - 1].SetSlotInfo(kvp.Key, kvp.Value);
				uiEarnBoxs[kvp.Key - 1].onClickArenaBox = OnClickbox;
				
				uiEarnBoxs[kvp.Key - 1].onClickAcclerate = OnClickAccelerate;
			}
		}
	}
	
	/// <summary>
	/// Refreshes a single cell without touching _boxStatusInfoDic; callers store the dictionary
	/// themselves.
	/// </summary>
	public void SetBoxStatusIndex(int index, ArenaBoxEarnBoxStatusInfo info){
		uiEarnBoxs[index - 1].SetSlotInfo(index, info);
    }
	
	/// <summary>
	/// Branch order matters: a ready opening box is claimed first, an opening tutorial box (index
	/// 0) is ignored, and every other case opens the info dialog with a button layout chosen from
	/// the box state.
	/// </summary>
	private void OnClickbox(int slot, ArenaBoxEarnBoxStatusInfo info)
	{
		if (isTrigger == true)
		{
			return;
		}
		isTrigger = true;
		AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);

		curSlot = slot;
		curOpenBoxIndex = info.boxIndex;

		//Open box start
		if (info.isOpenning && info.nextPickTime <= TimeManager.instance.serverStampMillisecondsBySystem)
		{
			// An opening box whose nextPickTime (server milliseconds) has passed is claimed for
			// free with gem cost 0 and no dialog; isTrigger stays true until OnFinishGetBattleBox
			// clears it.
			PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetBattleBoxReward(slot, 0));
			PVPProxyManager.instance.onFinishGetBattleBoxReward += OnFinishGetBattleBox;
			
			MonoSingleton<LoadingManager>.instance.ShowLoading ();
			MonoSingleton<LoadingManager>.instance.UpdateProgress (LocalizationManager.Get ("LOC_LOADING"));

			return;
		}
		
		// The tutorial box still counting down does nothing when clicked, and the guard is
		// released so later clicks work.
		if (info.boxIndex == 0 && info.isOpenning)
		{
			isTrigger = false;
			return;
		}
		
		_curBoxInfoDialog = (UIDialogArenaEarnBoxInfo)MonoSingleton<UIManager>.instance.Open(UI_DIALOG_ARENA_BOX_INFO, null);
		_curBoxInfoDialog.Refresh(info);
		
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BATTLE_BOX_INFO;
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(
			AnalyticsLogger.EScreenType.ARENA,
			AnalyticsLogger.EScreenType.DIALOG_BATTLE_BOX_INFO,
			AnalyticsLogger.ENavActionType.CLICK_BUTTON,
			AnalyticsLogger.EScreenContextType.NA,
			AnalyticsLogger.EScreenSubScreen.NA,
			null,
			false
		);
		
		// True when any slot holds an opening box that is still counting down. A locked box then
		// offers OPEN_NOW (pay gems) instead of UNLOCK; for example, slot 1 running with 30
		// minutes left makes a click on locked slot 2 show OPEN_NOW. Needs _boxStatusInfoDic
		// assigned first.
		bool isChangable = false;
		foreach(KeyValuePair<int, ArenaBoxEarnBoxStatusInfo> kvp in _boxStatusInfoDic)
		{
			// Null slot entries are skipped.
			if(kvp.Value != null && kvp.Value.isOpenning)
			{
				bool isTimeFinished = kvp.Value.nextPickTime <= TimeManager.instance.serverStampMillisecondsBySystem;
				if(isTimeFinished == false)
				{
					isChangable = true;
					break;
				}
			}
		}
		
		if (info.isOpenning == false)
		{
			if(isChangable == true)
			{
				_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_NOW);
			}
			else
			{
				_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.UNLOCK);
			}
		}
		else if(info.nextPickTime > TimeManager.instance.serverStampMillisecondsBySystem)
		{
			// The remaining time is taken from the cell's remainTime rather than recomputed here.
			_curBoxInfoDialog.SetRemainTime(uiEarnBoxs[slot-1].remainTime);
			// Button types are combined with bitwise OR, so the dialog shows both the accelerate
			// and pay-to-open buttons.
			_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.ACCELERATE | UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_NOW);
		}
		else
		{
			_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_BOX);
		}

		// Replaced on each dialog open; it captures this click's slot and info, while the handlers
		// it subscribes read curSlot.
		_curBoxInfoDialog.onResult = delegate (UIDialogArenaEarnBoxInfo.EArenaBoxBtnType type, int gemCost)
		{
			if (type == UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.UNLOCK)//unlock
			{
				AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);

				PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunOpenBattleBox(slot));
				PVPProxyManager.instance.onFinishOpenBattleBox += OnFinishUnlock;

				MonoSingleton<LoadingManager>.instance.ShowLoading ();
				MonoSingleton<LoadingManager>.instance.UpdateProgress (LocalizationManager.Get ("LOC_LOADING"));
				// Pushes the local info's nextPickTime to now plus 100,000 ms (100 seconds) before
				// the server replies; OnFinishUnlock then writes server status into the cell.
				info.nextPickTime = TimeManager.instance.serverStampMillisecondsBySystem + 1000*100;

				// While tutorial 10 is unfinished, unlocking saves its checkpoint values.
				if (!TutorialProgressRecorder.IsTutorialCompleted(10))
				{
					string[] values = {"10", "6"};
					TutorialActions.SaveCheckpoint(values);
				}
			}
			else if(type == UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_NOW)//open immediately
			{
				AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);

				// Gems are only checked here; the deduction happens in OnFinishGetBattleBox with
				// the cost the server call returns.
				if (UserProfile.current.gameInfo.gem < gemCost)
				{
					MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"));
					return;
				}
				
				PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetBattleBoxReward(slot, gemCost));
				PVPProxyManager.instance.onFinishGetBattleBoxReward += OnFinishGetBattleBox;
				
				MonoSingleton<LoadingManager>.instance.ShowLoading ();
				MonoSingleton<LoadingManager>.instance.UpdateProgress (LocalizationManager.Get ("LOC_LOADING"));

				if (gemCost > 0)
				{
					// For analytics - actual purchase of gem to open arena box
					string purchaseUniqueStringID = "gem_to_accelerate_box_" + UserProfile.current.account.id
					                                + "_" + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;

					// The template comes from curOpenBoxIndex, the box clicked most recently.
					PVPBattleBoxTemplate temp = PVPDataManager.instance.GetArenaBattleBoxTemplate(curOpenBoxIndex);
					MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, TournamentController.GetContextID(temp.boxID), AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME,
					                                                      null, null, ItemTypeUtilty.GetItemUni("HC"), false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency", gemCost,
					                                                      purchaseUniqueStringID, string.Empty);
				}
			}
			else if(type == UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.ACCELERATE)//accelerate
			{
				AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
				AudioManager.Instance.StopBGM();
				
				// Ad callbacks are assigned, not added, replacing any handlers set earlier on the
				// ad manager.
				MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
				MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
				MonoSingleton<AdvertisementManager>.instance.ShowAd("speedUpBattleBoxVideo", null);
			}
			else if(type == 0)
			{
				// A result value of 0 claims the reward with no gem cost, the same request as the
				// ready-box path above.
				AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);

				PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetBattleBoxReward(slot, 0));
				PVPProxyManager.instance.onFinishGetBattleBoxReward += OnFinishGetBattleBox;
				
				MonoSingleton<LoadingManager>.instance.ShowLoading ();
				MonoSingleton<LoadingManager>.instance.UpdateProgress (LocalizationManager.Get ("LOC_LOADING"));
			}
		};
		
		// The guard drops once the dialog is up; further requests come from the dialog's buttons.
		isTrigger = false;
	}

	/// <summary>
	/// Accelerate from a cell's own button skips the dialog; music is stopped for the ad and
	/// restarted in both ad callbacks.
	/// </summary>
	public void OnClickAccelerate(int slot)
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1.0f, false);
		AudioManager.Instance.StopBGM();
         
        curSlot = slot;
		
		MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
		MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
		MonoSingleton<AdvertisementManager>.instance.ShowAd("speedUpBattleBoxVideo", null);
	}

	public RectTransform GetBoxTransform(int index)
	{
		return uiEarnBoxs[index - 1].imgBox.rectTransform;
	}
	
	public UIControlEarnBoxCell GetBox(int index)
	{
		return uiEarnBoxs[index - 1];
	}
	
	#region Advertisement Delegate
	private void OnShowAdSuccess(string placementId, object customArgs)
	{
		Debugger.Log("OnAdsFinished()");
        AudioManager.Instance.PlayBGM("m_menu", 1.0f);

		// One hour in milliseconds: 1000 × 60 × 60 = 3,600,000.
		float addTime = 1000f*60*60;
		PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunAccelerateBattleBox(curSlot, addTime));

		PVPProxyManager.instance.onFinishSpeedUpBattleBox += OnFinishAccelerate;

		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
	}
	
	private void OnShowAdFailed(string placementId, object customArgs)
	{
        Debugger.Log("OnAdsFailed()");
        AudioManager.Instance.PlayBGM("m_menu", 1.0f);
    }
	#endregion
	
	/// <summary>
	/// Needs _curBoxInfoDialog set, since it reads the dialog's box and destroys it. The error code
	/// is not read; the slot is refreshed only when the status contains curSlot.
	/// </summary>
	public void OnFinishUnlock(Dictionary<int, ArenaBoxEarnBoxStatusInfo> status, Dobble.Net.ErrorCode e)
	{
		PVPProxyManager.instance.onFinishOpenBattleBox -= OnFinishUnlock;
		MonoSingleton<LoadingManager>.instance.HideLoading ();
		
		// Unlocking the tutorial box (index 0) marks that tutorial step as started.
		if(_curBoxInfoDialog.boxInfo.boxIndex == 0)
		{
			TutorialConditions.IsTutorialArenaBoxUnlockStarted = true;
		}
        
		// The whole dictionary is stored, but only the curSlot cell is redrawn.
		if (status != null && status.ContainsKey(curSlot))
		{
			MonoSingleton<TournamentController>.instance.curBoxEarnStatusInfo = status;
			_boxStatusInfoDic = status;
			SetBoxStatusIndex(curSlot, status[curSlot]);
		}
		
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.ARENA;
		Destroy(_curBoxInfoDialog.gameObject);
	}
	
	/// <summary>
	/// Closing the dialog, logging and hiding loading happen before validation, so a null status,
	/// null mail or missing slot still closes the UI, but deducts no gems and grants no reward.
	/// </summary>
	public void OnFinishGetBattleBox(Dictionary<int, ArenaBoxEarnBoxStatusInfo> status, MailInfo mail, int gemCost, Dobble.Net.ErrorCode e)
	{
		isTrigger = false;
		if(curOpenBoxIndex == 0)
		{
			TutorialConditions.IsTutorialArenaBoxOpened = true;
		}
		
		if (_curBoxInfoDialog != null)
		{
			Destroy(_curBoxInfoDialog.gameObject);
		}
		
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(
			AnalyticsLogger.EScreenType.DIALOG_BATTLE_BOX_INFO,
			AnalyticsLogger.EScreenType.ARENA,
			AnalyticsLogger.ENavActionType.NA,
			AnalyticsLogger.EScreenContextType.NA,
			AnalyticsLogger.EScreenSubScreen.NA,
			null,
			false
		);
		
		PVPProxyManager.instance.onFinishGetBattleBoxReward -= OnFinishGetBattleBox;
		MonoSingleton<LoadingManager>.instance.HideLoading ();
		if (status == null || mail == null || !status.ContainsKey(curSlot))
		{
			return;
		}
		
		MonoSingleton<TournamentController>.instance.curBoxEarnStatusInfo = status;
		_boxStatusInfoDic = status;
		
		//schedule the next unlock
		MonoSingleton<TournamentController>.instance.RefreshBoxStatus();
		SetBoxStatusIndex(curSlot, status[curSlot]);
		
		//deduct gem consumed
		UserProfileManager.instance.ModifyGem(-gemCost);
		
		// Attachment fetching runs alongside the open-box scene; OnFinishGetMailAttachment applies
		// the items to the profile.
		PVPProxyManager.instance.StartCoroutine(PVPProxyManager.instance.RunGetMailAttachMent(mail));
		PVPProxyManager.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;
		
		// Passed empty to SetDailyMission.
		List<string> ids = new List<string>();
		// Defaults to the small arena context when the boxID matches no case.
		AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
		PVPBattleBoxTemplate template = PVPDataManager.instance.GetArenaBattleBoxTemplate(curOpenBoxIndex);
		switch (template.boxID)
		{
			case "Bx_Tutorial":
				context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
				curBoxType = UIControlBox.EBoxType.BattleSmall;
				break;
			case "Bx_Battle_Small":
				context = AnalyticsLogger.EContext.GACHA_ARENA_SMALL;
				curBoxType = UIControlBox.EBoxType.BattleSmall;
				break;
			case "Bx_Battle_Big":
				context = AnalyticsLogger.EContext.GACHA_ARENA_BIG;
				curBoxType = UIControlBox.EBoxType.BattleBig;
				break;
			case "Bx_Battle_Giant":
				context = AnalyticsLogger.EContext.GACHA_ARENA_GIANT;
				curBoxType = UIControlBox.EBoxType.BattleGient;
				break;
			case "Bx_Shop_Bronze":
				context = AnalyticsLogger.EContext.GACHA_SHOP_BRONZE;
				curBoxType = UIControlBox.EBoxType.Copper;
				break;
			case "Bx_Shop_Silver":
				context = AnalyticsLogger.EContext.GACHA_SHOP_SILVER;
				curBoxType = UIControlBox.EBoxType.Silver;
				break;
			case "Bx_Shop_Platinum":
				context = AnalyticsLogger.EContext.GACHA_SHOP_GOLD;
				curBoxType = UIControlBox.EBoxType.Gold;
				break;
		}
		// The open-box scene shows mail.attachements with the box type chosen just above.
		StartCoroutine(RunOpenRoundReward(mail));
		
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(ids);
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
		
		MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(
			AnalyticsLogger.EGachaAction.OPEN,
			string.Empty,
			TournamentController.GetContextID(template.boxID),
			AnalyticsLogger.EGachaSource.NORMAL,
			"" + MonoSingleton<TournamentController>.instance.GetEarnBoxNum(MonoSingleton<TournamentController>.instance.curBoxEarnStatusInfo)
		);
		
		// Same digit-joined time suffix as the gem log; all attachment logs in this call share it.
		string purchaseUniqueStringID = "pvp_battle_box_" + UserProfile.current.account.id
			+ "_" + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + System.DateTime.Now.Millisecond;

		// One get/use/drop event per attachment, typed through ItemTypeUtilty.
		foreach(ItemInfo info in mail.attachements)
		{
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, context, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY,
			                                                      null, null, ItemTypeUtilty.GetItemUni(info.id), false, ItemTypeUtilty.GetItemUni(info.id), ItemTypeUtilty.GetItemType(info.id).ToString(), info.count,
			                                                      purchaseUniqueStringID, string.Empty);

		}
	}
	
	/// <summary>
	/// Stops early only on a null status; otherwise it needs status to contain curSlot, since it
	/// indexes it without a ContainsKey check.
	/// </summary>
	public void OnFinishAccelerate(Dictionary<int, ArenaBoxEarnBoxStatusInfo> status, Dobble.Net.ErrorCode e)
	{
		PVPProxyManager.instance.onFinishSpeedUpBattleBox -= OnFinishAccelerate;
		MonoSingleton<LoadingManager>.instance.HideLoading ();
		if (status == null)
		{
			return;
		}
		
		MonoSingleton<TournamentController>.instance.curBoxEarnStatusInfo = status;
		_boxStatusInfoDic = status;
		
		if(status != null){
			_boxStatusInfoDic = status;
			SetBoxStatusIndex(curSlot, status[curSlot]);
			
			// The cell animates its timer after receiving the accelerated status.
			uiEarnBoxs[curSlot-1].AnimateTimer();
			if(_curBoxInfoDialog != null)
			{
				// If the speed-up made the box ready, an open dialog switches to OPEN_BOX.
				// Otherwise it shows whole seconds left: nextPickTime 7,200,500 ms ahead gives
				// 7200 after integer division.
				if(status[curSlot].nextPickTime <= TimeManager.instance.serverStampMillisecondsBySystem)
				{
					_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_BOX);
				}
				else
				{
					_curBoxInfoDialog.boxInfo = status[curSlot];
					int remainTime = (int)((status[curSlot].nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem) / 1000);
					_curBoxInfoDialog.SetRemainTime(remainTime);
					_curBoxInfoDialog.InitLayout(UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.ACCELERATE | UIDialogArenaEarnBoxInfo.EArenaBoxBtnType.OPEN_NOW, true);
				}
			}
		}
	}
	
	/// <summary>
	/// Unsubscribes first so a later claim does not trigger it twice.
	/// </summary>
	private void OnFinishGetMailAttachment(List<ItemInfo> items, List<InventoryItem> inventoryItems)
	{
		PVPProxyManager.instance.onFinishGetMailAttachment -= OnFinishGetMailAttachment;

		StartCoroutine(StartUpdateUserProfile(items, inventoryItems));
	}

	/// <summary>
	/// Does all its work on the first step and ends with yield break, so no frames pass inside it.
	/// </summary>
	IEnumerator RunOpenRoundReward(MailInfo mailInfo)
	{
		EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
		UISceneOpenBox uiOpenBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox", null);
		uiOpenBox.BoxType = UISceneOpenBox.EBoxType.PVPBattleBox;
		uiOpenBox.Init(mailInfo.attachements, curBoxType);

		MonoSingleton<AnalyticsLogger>.instance.LogScreen(
			AnalyticsLogger.EScreenType.ARENA,
			AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX,
			AnalyticsLogger.ENavActionType.NA,
			AnalyticsLogger.EScreenContextType.NA,
			AnalyticsLogger.EScreenSubScreen.NA
		);
		
		yield break;
	}

	/// <summary>
	/// Unlock listeners stay registered through the item update, inventory update and save, plus
	/// one frame, so unlock events raised then are collected for UIDialogNewUnlocked.
	/// </summary>
	IEnumerator StartUpdateUserProfile(List<ItemInfo> items, List<InventoryItem> inventoryItems)
	{
		EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
		EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);

		UserProfileManager.instance.UpdateItems(items);
		UserProfileManager.instance.UpdateInventory(inventoryItems);
		UserProfileManager.instance.Save();
		
		yield return null;
		
		EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
		EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
		
		yield break;
	}

	/// <summary>
	/// Adds the event's id (cast to string) only if it is not already listed, so repeats are
	/// dropped.
	/// </summary>
	void OnDobbleUnlocked(EventBase eb)
	{
		if (!UIDialogNewUnlocked.newDobbles.Contains((string)eb.eventValue))
		{
			UIDialogNewUnlocked.newDobbles.Add((string)eb.eventValue);
		}
	}

	/// <summary>
	/// Same de-duplication for power ids.
	/// </summary>
	void OnPowerUnlocked(EventBase eb)
	{
		if (!UIDialogNewUnlocked.newPowers.Contains((string)eb.eventValue))
		{
			UIDialogNewUnlocked.newPowers.Add((string)eb.eventValue);
		}
	}
}
