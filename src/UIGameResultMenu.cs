/*
 * Shows the end-of-battle result screen, opens the win or lose dialog and handles the player's
 * choice to continue, retry or watch an ad. ShowGameResultMenu records the outcome in isWin and
 * stores the opened dialog in dialogObj; the button handlers read both later. Continue tears down
 * the battle display, may show newly unlocked items first, and then returns to the level page
 * through DelayOnClickContinue. Retry either sends the player to buy energy or restarts the same
 * battle and charges its energy cost. The ad path and the extra-reward path run as coroutines that
 * call the server and then refresh the win dialog's extra rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Dobble.Net;

public class UIGameResultMenu : UIBase
{
	/// <summary>
	/// UIManager keys used both to open the result dialogs and to look them up again in OnEscape,
	/// OnClickRetryButton and OnClickContinueButton.
	/// </summary>
	private static string dialogWin = "UIDialogPVEWinNew";
	private static string dialogLose = "UIDialogPVELoseNew";

	/// <summary>
	/// Set by ShowGameResultMenu. OnClickRetryButton reads it to pick which dialog's character
	/// display to destroy, and DelayOnClickContinue reads it to decide on the outro story and the
	/// analytics screen.
	/// </summary>
	protected bool isWin = false;

	[SerializeField]
	private GameObject uiDialogNewUnlockedPrefab;
	/// <summary>
	/// Root object of whichever result dialog was opened last. It stays null until a dialog opens,
	/// so the retry and continue paths check it before closing, while the ad handlers read it
	/// without a check.
	/// </summary>
	private GameObject dialogObj;

	#region UIBase

	protected override void OnEnable()
	{
		base.OnEnable();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
	}
	
	/// <summary>
	/// The back key acts as Continue only when the visible dialog's continue or next button is
	/// active and interactable. If neither button qualifies, the key press does nothing.
	/// </summary>
	protected override void OnEscape()
	{
		UIDialogPVEWinNew uidialogwin = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVEWinNew>(dialogWin);
		if (uidialogwin != null && uidialogwin.btnContinue.isActiveAndEnabled && uidialogwin.btnContinue.interactable)
		{
			OnClickContinueButton();
		}
		else
		{
			UIDialogPVELoseNew uidialoglose = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVELoseNew>(dialogLose);
			if(uidialoglose != null && uidialoglose.btnNext.isActiveAndEnabled && uidialoglose.btnNext.interactable)
			{
				OnClickContinueButton();
			}
		}
	}

	#endregion
	
	/// <summary>
	/// Activates the menu and switches the music to the end-of-game track. On a win the dialog
	/// opens from a coroutine; on a loss it opens right away.
	/// </summary>
	public void ShowGameResultMenu(GameResult result, BattleData battleData, Dictionary<string,int> rewards)
    {
        gameObject.SetActive(true);
        // Stored here so that later handlers know the outcome without needing the original
        // GameResult.
        isWin = result.isWin;
        AudioManager.Instance.PlayBGM("m_ingame_end", 1f, true);

		if (result.isWin) 
		{
			StartCoroutine(DisplayWinDialog(result, battleData, rewards));
		}
		else 
		{
			// Opening the dialog through UIManager puts it on the UI stack, which later CloseTop
			// and Close calls take off again.
			UIDialogPVELoseNew dialog = (UIDialogPVELoseNew)(UIManager.instance.Open(dialogLose, null));
			dialogObj = dialog.gameObject;

			dialog.SetGameResult(result, battleData, rewards);
			// Both of the lose dialog's buttons lead to the handlers that the win dialog also
			// uses, so Continue and Retry behave the same after a win or a loss.
			dialog.btnNext.onClick.AddListener(OnClickContinueButton);
			dialog.btnRetry.onClick.AddListener(OnClickRetryButton);

			// A negative chapter marks a tutorial battle, which gets the dialog's tutorial retry
			// setup.
			bool isTutorial = BattleManager.Instance.battleData.chapter < 0;
			if(isTutorial)
			{
				dialog.SetTutorialRetry();
			}

			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.BATTLE_SCENE, AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE, 
				AnalyticsLogger.ENavActionType.GAME_ENDS, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
		}
    }

	/// <summary>
	/// Waits one frame before opening the win dialog, so it shows a frame later than the lose
	/// dialog would. isWin has already been set by the time it opens.
	/// </summary>
	private IEnumerator DisplayWinDialog(GameResult result, BattleData battleData, Dictionary<string,int> rewards)
	{
		yield return null;

		UIDialogPVEWinNew dialog = (UIDialogPVEWinNew)(UIManager.instance.Open(dialogWin, null));
		dialogObj = dialog.gameObject;

		dialog.SetGameResult(result, battleData, rewards);

		// All three win buttons are wired here. The ad button is the only one that the lose dialog
		// does not have.
		dialog.btnContinue.onClick.AddListener(OnClickContinueButton);
		dialog.btnViewAds.onClick.AddListener(OnClickViewAdsButton);
		dialog.btnRetry.onClick.AddListener(OnClickRetryButton);

		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.BATTLE_SCENE, AnalyticsLogger.EScreenType.DIALOG_PVE_WIN, 
			AnalyticsLogger.ENavActionType.GAME_ENDS, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
	}

	/// <summary>
	/// Restarts the same battle. It is blocked only when the player has no energy left, the battle
	/// is not a tutorial (chapter above 0) and no unlimited-energy time remains, which
	/// GetUnlimtedEnergyTimeLeft reports as -1. In that case the energy shop opens instead and
	/// nothing else changes.
	/// </summary>
	private void OnClickRetryButton()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		bool isNotTutorial = BattleManager.Instance.battleData.chapter > 0;
		if (UserProfileManager.instance.energy < 1 && isNotTutorial
            && MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() == -1L) {  // no unlimited energy 
			// open store dialog
			UIDialogBuyEnergy.ShowDialog();
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLICK_CURRENCY);
		}
		else 
		{
			// Deactivated before the retry starts. Nothing further is started as a coroutine on
			// this object along this path.
			gameObject.SetActive(false);

			if (isWin) 
			{
				UIDialogPVEWinNew win = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVEWinNew>(dialogWin);
				win.DestroyCharacterDisplay();

			}
			else {
				UIDialogPVELoseNew lose = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVELoseNew>(dialogLose);
				lose.DestroyCharacterDisplay();
			}
			// The battle's characters and skills are cleared before the battle is set up again,
			// and the retry then starts from that cleared state.
			MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.ClearDobbleAndSkill();
            MonoSingleton<DobbleInBattle>.instance.ReTryDobbleInBattle();

			// close the dialog pve win
			if (dialogObj != null)
			{
				MonoSingleton<UIManager>.instance.CloseTop();
			}
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_PVE_LOSE, AnalyticsLogger.EScreenType.BATTLE_SCENE, 
				AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);

			AnalyticsLogger.EMatchType matchType = MonoSingleton<AnalyticsLogger>.instance.GetMatchType(BattleManager.Instance.battleData);
			// The match name is the lowercased match type, an underscore and the level. For
			// example, a type that prints as "Pve" on level 3 gives "pve_3". Fractional difficulty
			// settings are scaled by 100 and truncated to whole numbers, so 0.255 is logged as 25.
			MonoSingleton<AnalyticsLogger>.instance.LogMatchStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("MatchStart"), MonoSingleton<AnalyticsLogger>.instance.GetMatchType(BattleManager.Instance.battleData).ToString().ToLower() + "_" + BattleManager.Instance.battleData.level,
				1,
				0,
				AnalyticsLogger.ELaunchMatchMethod.RETRY_MISSION,
				true,
				matchType,
				(int)(BattleManager.Instance.battleData.percentHave2Matchable * 100),
				(int)(BattleManager.Instance.battleData.percentDuplicateWhenSwitch * 100),
				(int)(BattleManager.Instance.battleData.percentRefillForDuplication * 100),
				(int)(BattleManager.Instance.battleData.poolSize),
				(int)(BattleManager.Instance.battleData.upCardSymbolNum),
				(int)(BattleManager.Instance.battleData.difficultAngleMin),
				(int)(BattleManager.Instance.battleData.difficultAngleMax),
				(int)(BattleManager.Instance.battleData.difficultSizeMin * 100),
				(int)(BattleManager.Instance.battleData.difficultSizeMax * 100),
                                             UserProfileManager.instance.energy,
				(int)(BattleManager.Instance.battleData.cost),
				"not_applicable", "not_applicable", 
                                             false);
			
			// Starts the new game with the current game mode and battle type, so the retry replays
			// the same setup.
			BattleManager.Instance.DelayStartGame(BattleManager.Instance.currentGameModeEntity.currentGameMode, BattleManager.Instance.battleType);

			// Only non-tutorial battles hide the level page and pay the battle's energy cost. A
			// tutorial retry is free.
			if(isNotTutorial)
			{
				// a level's page stays hidden under the battle; a tutorial's level was entered from the main menu
				MonoSingleton<UIManager>.instance.GetUIComponent<UIBase>("UISceneLevelPage").Hide();
				// reduce level energy
				MonoSingleton<EnergyManager>.instance.UseEnergy(BattleManager.Instance.battleData.cost);
			}

			// The transaction id joins the account id with the hour, minute, second and
			// millisecond, with no padding or separators. At 9:05:07.042 the time part is "95742".
			string tx_id_start_battle = "start_pve_battle_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.MATCH_CHALLENGE_START, AnalyticsLogger.EItemFrom.INVENTORY,
                                                                  AnalyticsLogger.EItemTo.GAME,
                                                                  MonoSingleton<AnalyticsLogger>.instance.lastMatchSessionId,
                                                                  null, "energy", false, "energy",
                                                                  "energy", BattleManager.Instance.battleData.cost, tx_id_start_battle, string.Empty);
        }
	}

	/// <summary>
	/// Disables the ad button and sets hasPlayedAd on the dialog before the ad starts, so the ad
	/// can only be offered once. The music stops while the ad plays.
	/// </summary>
	private void OnClickViewAdsButton()
	{
		UIDialogPVEWinNew dialog = dialogObj.GetComponent<UIDialogPVEWinNew>();

		dialog.btnViewAds.interactable = false;
		dialog.hasPlayedAd = true;
		InputListener.Get(dialog.btnViewAds.gameObject).enabled = true;

		Debugger.Log("UIGameResultMenu::OnClickViewAdsButton");
		AudioManager.Instance.PlaySFX("SFX_Button");

		AudioManager.Instance.StopBGM();

		// The callbacks are set on the shared advertisement manager before ShowAd, and they
		// replace any earlier ones. Either callback restores the menu music.
		AdvertisementManager.instance.onShowAdSuccess = this.OnShowAdSuccess;
		AdvertisementManager.instance.onShowAdFailed = this.OnShowAdFailed;

		AdvertisementManager.instance.ShowAd("challengesVideo", null);
	}

	private IEnumerator DummyWatchVedio()
	{
		yield return new WaitForSeconds(2);
		this.OnShowAdSuccess (string.Empty, string.Empty);
	}

	/// <summary>
	/// A successful ad view leads to the server call that grants the ad's gold reward.
	/// </summary>
	private void OnShowAdSuccess(string placementId, object customArgs)
	{
		Debugger.Log("OnAdsFinished()");
		AudioManager.Instance.PlayBGM("m_menu", 1f, true);
		this.StartCoroutine (this.GetPveAdReward ());
	}

	private void OnShowAdFailed(string placementId, object customArgs)
	{
        AudioManager.Instance.PlayBGM("m_menu", 1f, true);
		UIDialogPVEWinNew dialog = dialogObj.GetComponent<UIDialogPVEWinNew>();
	}

	/// <summary>
	/// Sends the "SC" amount from the win dialog's rewards to the server as the ad bonus. If there
	/// is no "SC" entry, it stops without a request. Every return path shown hides the loading
	/// screen again.
	/// </summary>
	private IEnumerator GetPveAdReward()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading ();

		UIDialogPVEWinNew dialog = dialogObj.GetComponent<UIDialogPVEWinNew>();
		Dictionary<string,int> rewards = dialog.rewards;

		// Disabled again here because this coroutine can also start from the delayed success call
		// in DummyWatchVedio.
		dialog.btnViewAds.interactable = false;

		int gold = 0;
		if (!rewards.TryGetValue("SC", out gold)) {
			MonoSingleton<LoadingManager>.instance.HideLoading ();
			yield break;
		}	

		GetPveVideoRewardParameter param = new GetPveVideoRewardParameter ();
		param.gold = gold;

		var result = MonoSingleton<NetworkManager>.instance.SendMessage<IGetPveVideoRewardAPI, GetPveVideoRewardParameter, GetPveVideoRewardResult>(param);

		// Waits until the network request has finished before hasError and result can be read.
		yield return StartCoroutine(result);

		if (result.hasError) 
		{
			Debugger.Log(String.Format("<color=red>GetPveVideoReward failed with error {0}</color>", result.error.message));
			MonoSingleton<LoadingManager>.instance.HideLoading ();
			yield break;
		}
		Debugger.Log (string.Format ("<color=green>GetPveVideoReward success </color>", new object[] { }));

		// The player's gold is set to the total the server reports, not increased by the local
		// amount. The profile is then saved.
		UserProfileManager.instance.UpdateGold (result.result.currentGold);

		UserProfileManager.instance.Save ();

		// Tells the win dialog to show the extra rewards, passing 2f as the argument.
		dialog.UpdateExtraRewards (2f);

		// log analytics
		string tx_id_box = "pve_battle_end_ad_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
		MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.VIDEO_ADS, AnalyticsLogger.EItemFrom.REWARD,
                                                              AnalyticsLogger.EItemTo.INVENTORY, null,
                                                              null, "gold", false, "gold", 
                                                              "softcurrency", gold, tx_id_box, string.Empty);

		MonoSingleton<LoadingManager>.instance.HideLoading ();
	}

	/// <summary>
	/// Runs only when the game is online. It fills a new dictionary through GetDoubleReward while
	/// the loading screen is shown, and it refreshes the dialog only if some reward was added.
	/// </summary>
	private IEnumerator StartGetExtraRewardsProcess()
	{
		Debugger.Log("StartGetExtraRewardsProcess()");
		Dictionary<string,int> extraRewards = new Dictionary<string, int>();

		if(!NetworkManager.instance.offline) // online
		{
			MonoSingleton<LoadingManager>.instance.ShowLoading();
			yield return StartCoroutine(GetDoubleReward(BattleManager.Instance.battleData, extraRewards));
			MonoSingleton<LoadingManager>.instance.HideLoading();

			if(extraRewards.Count > 0)
			{
				UIDialogPVEWinNew dialog = dialogObj.GetComponent<UIDialogPVEWinNew>();
				dialog.UpdateExtraRewards(2f);
			}
		}
	}

	/// <summary>
	/// Builds a local copy of the mission reward and adds its entries to finalRewards and to the
	/// profile. It then asks the server for the mission's reward mail, claims that mail's
	/// attachments and adds them to finalRewards as well. Any server failure ends the coroutine,
	/// but the local rewards stay applied.
	/// </summary>
	private IEnumerator GetDoubleReward(BattleData battledata, Dictionary<string, int> finalRewards)
	{
		Dictionary<string, int> localRewards = PVEDataManager.instance.GenerateMissionReward(battledata.missionId, UIManagerForBattle.Instance.IsFirstTimeBattle);

		//handle extra symbol card
		Dictionary<string, int> localSymbols = new Dictionary<string, int>();
		// Holds at most one key. If several cards match, the last match found is the one removed.
		string needRemovedKey = string.Empty;
		foreach(KeyValuePair<string,int> pair in localRewards)
		{
			string itemId = pair.Key;
			int itemAmount = pair.Value;
			
			ItemType type = ItemTypeUtilty.GetType(itemId);
			if(type != ItemType.Gold)
			{
				continue;
			}

			if (type == ItemType.Symbol)
			{
				localSymbols.Add(itemId, itemAmount);
			}

			if (type == ItemType.DobbleCard)
			{
				//to remove the dobble only no gem will be dropped
				List<DobbleCharacterSet> activatedDobbleList = MonoSingleton<DobbleDataManager>.instance.GetActivatedCharacter();
				foreach (DobbleCharacterSet dobbleSet in activatedDobbleList) 
				{
					// A card reward's id is the character id with "Card" removed, and it is
					// compared against the activated characters.
					if (dobbleSet.id == itemId.Replace("Card", String.Empty)) 
					{
						needRemovedKey = pair.Key;
					}
				}
			}
		}

		if (needRemovedKey.Length > 0) 
		{
			localRewards.Remove (needRemovedKey);
		}

		foreach (KeyValuePair<string,int> pair in localSymbols) 
		{
			int symbolGold = 0;
			SymbolTemplateInfo symbolInfo = null;
			// Symbols that already exist in the player's profile become gold in full. A new symbol
			// keeps one copy and the rest becomes gold. For example, 3 copies of a new symbol
			// worth 50 keep 1 copy and add 100 to "SC".
			if (GamePlayDataManager.instance.symbolInfos.TryGetValue (pair.Key, out symbolInfo)) 
			{
				if (UserProfile.current.gameInfo.symbolInfos.ContainsKey (pair.Key)) {
					localRewards.Remove (pair.Key);
					symbolGold = pair.Value * symbolInfo.value;
				} else {
					localRewards [pair.Key] = 1;
					symbolGold = (pair.Value - 1) * symbolInfo.value;
				}
			}

			// The gold from symbols goes into the "SC" entry, which is created if it does not
			// exist yet.
			if (symbolGold > 0) 
			{
				if (localRewards.ContainsKey ("SC")) 
				{
					localRewards ["SC"] += symbolGold;
				} 
				else 
				{
					localRewards ["SC"] = symbolGold;
				}
			}
		}

		List<ItemInfo> items = new List<ItemInfo>();

		foreach(KeyValuePair<string,int> pair in localRewards)
		{
			ItemType type = ItemTypeUtilty.GetType(pair.Key);
			if(type != ItemType.Gold)
			{
				continue;
			}

			// Amounts are added to any total already present in finalRewards, so calling this with
			// a filled dictionary adds up the rewards.
			if(finalRewards.ContainsKey(pair.Key))
			{
				finalRewards[pair.Key] += pair.Value;
			}
			else
			{
				finalRewards[pair.Key] = pair.Value;
			}

			ItemInfo item = new ItemInfo();
			item.id = pair.Key;
			// The item count is the running total from finalRewards, not just this pair's amount.
			// With the empty dictionary that StartGetExtraRewardsProcess passes in, the two are
			// the same.
			item.count = finalRewards[pair.Key];
			item.type = ItemTypeUtilty.GetType(item.id);

			items.Add(item);
		}

		UserProfileManager.instance.ModifyItems(items);
		UserProfileManager.instance.Save();

		Debugger.Log("Get reward mail: " + battledata.chapter.ToString() + " " + battledata.level.ToString() + " " + battledata.missionId.ToString());

		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARDMAIL"));
		// The first server step asks for the reward mail for the mission's chapter, level and
		// mission ids, all sent as strings.
		var gemApi = NetAPI.GetAPI<IGetPVEMissionRewardsAPI>();
		var gemParam = new GetPVEMissionRewardsParameter();
		gemParam.chapterId = battledata.chapter.ToString();
		gemParam.levelId = battledata.level.ToString();
		gemParam.missionId = battledata.missionId.ToString();			
		var gemResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetPVEMissionRewardsAPI, GetPVEMissionRewardsParameter, GetPVEMissionRewardsResult>(gemParam);
		yield return StartCoroutine(gemResult);

		if (gemResult.hasError) 
		{
			Debugger.Log("Failed to get reward mail.");
			Debug.Log(String.Format("<color=red>get reward mail failed!</color>", new object[]{}));
			yield break;
		}
		
		// A successful reply without a mail means there is nothing to claim, and the coroutine
		// ends quietly.
		if (gemResult.result.mail == null) 
		{ 
			Debug.Log(String.Format("<color=green>no result mail!</color>", new object[]{}));
			yield break;
		}


		Debug.Log(String.Format("<color=green>get reward mail success!</color>", new object[]{}));

		UserProfile.current.gameInfo.mailInfos[gemResult.result.mail.uniqueKey] = gemResult.result.mail;
		UserProfileManager.instance.Save ();

		// A mail with no attachments is saved but not claimed.
		if (gemResult.result.mail.attachements.Count == 0) {
			Debugger.Log("Failed to get attachments.");
			Debug.Log(String.Format("<color=green>no attachments</color>", new object[]{}));

			yield break;
		}

		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
		var gmaApi = NetAPI.GetAPI<IGetMailAttachmentsAPI>();
		var gmaParam = new GetMailAttachmentsParameter();
		gmaParam.mailIds = new List<string>() { gemResult.result.mail.uniqueKey };
		// The second server step claims the attachments of this one mail only.
		var gmaResult = MonoSingleton<NetworkManager>.instance.SendMessage<IGetMailAttachmentsAPI, GetMailAttachmentsParameter, GetMailAttachmentsResult>(gmaParam);
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		yield return StartCoroutine(gmaResult);

		if (gmaResult.hasError)
		{
			Debugger.Log("Failed to get reward.");
			Debug.Log(String.Format("<color=red>get reward failed!</color>", new object[]{}));
		}
		else
		{
			Debug.Log(String.Format("<color=green>get reward success!</color>", new object[]{}));

			// The totals come from the attachment list of the mail from the first reply. Repeated
			// item ids are added together into rewards.
			List<ItemInfo> rewardList = gemResult.result.mail.attachements;
			int index = 0, rewardCount = rewardList.Count;
			while (index < rewardCount) {
				ItemInfo item = rewardList[index];
				if (rewards.ContainsKey(item.id)) {
					rewards[item.id] += item.count;
				} else {
					rewards[item.id] = item.count;
				}
				index++;
			}
			UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;

			int gold = 0;
			Dictionary<string, int> symbols = null;
			GameDataHelper.ExchangeExtraSymbolCardsWithGold (rewards, UserProfile.current.gameInfo.symbolInfos, out symbols, out gold);
	
	
			// Items and inventory in the profile are replaced with the state the server returns
			// from the claim, and the profile is then saved.
			UserProfileManager.instance.UpdateItems(gmaResult.result.items);
			UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
			UserProfileManager.instance.Save();

			// log
			if (rewards.Count > 0)
			{
				StringBuilder logMail = new StringBuilder();
				logMail.Append("<color=green> reward:");
				foreach (KeyValuePair<string,int> itemReward in rewards)
				{
					logMail.AppendFormat("{0} x {1} ", itemReward.Key, itemReward.Value);
				}
				logMail.Append("</color>");
				Debug.Log(logMail.ToString());
				Debugger.Log (logMail.ToString());
			}

			// The claimed attachment totals are added to the caller's dictionary in the same way
			// as the local rewards were.
			if(finalRewards != null)
			{
				foreach(KeyValuePair<string,int> pair in rewards)
				{
					if(finalRewards.ContainsKey(pair.Key))
					{
						finalRewards[pair.Key] += pair.Value;
					}
					else
					{
						finalRewards[pair.Key] = pair.Value;
					}
				}
			}
		}
		yield return null;
	}

	/// <summary>
	/// Leaves the result screen. It reads the outcome from BattleManager.Instance.gameResult rather
	/// than from isWin. For chapters above 0 it first moves the level page's selection forward.
	/// </summary>
	private void OnClickContinueButton()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");

		AudioManager.Instance.PlayBGM("m_menu", 1f, true);

		// go to next chapter and level
		if(BattleManager.Instance.battleData.chapter > 0)
		{
			updateNextChapterAndLevel(BattleManager.Instance.gameResult.isWin);
		}

		if (BattleManager.Instance.gameResult.isWin) 
		{
			UIDialogPVEWinNew win = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVEWinNew>(dialogWin);
			win.DestroyCharacterDisplay();
			
		}
		else {
			UIDialogPVELoseNew lose = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogPVELoseNew>(dialogLose);
			lose.DestroyCharacterDisplay();
		}

		// The battle characters are destroyed before any unlock dialog opens, so that dialog shows
		// over an emptied battle.
		MonoSingleton<DobbleInBattle>.instance.DestroyDobbleInBattle();

		// If new characters or powers were unlocked, the unlock dialog shows first and calls
		// OnAllUnlockedShown when it is done, and the result dialog is closed right away.
		// Otherwise the exit coroutine starts now.
		if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
		{
			UIDialogNewUnlocked dialog = (UIDialogNewUnlocked)(UIManager.instance.Open("UIDialogNewUnlocked", null));
			dialog.onAllUnlockedShown = OnAllUnlockedShown;

			if (dialogObj != null)
			{
				MonoSingleton<UIManager>.instance.Close(dialogObj.GetComponent<UIBase>(), null);
			}
		}
		else
		{
			StartCoroutine(DelayOnClickContinue());
		}

		// Runs straight away, before the exit coroutine has finished waiting for the outro story.
		BattleManager.Instance.currentGameModeEntity.FinishGameUIConfig();

		if (MonoSingleton<TutorialManager>.instance.IsInTutorial)
		{
			TutorialConditions.IsReadyToNextTutorial = true;
		}
	}

	private void OnClickSkipButton()
	{
		UnlockNextLevel();

		OnClickContinueButton();
	}

	/// <summary>
	/// Marks the mission after the current one as unlocked and creates a zeroed progress entry for
	/// it if none exists. Levels 5 and 10 also grant one copy of each item in their generated
	/// reward. The profile is saved at the end in every case.
	/// </summary>
	private void UnlockNextLevel()
	{

		BattleData oldBattleData = BattleManager.Instance.battleData;
		int oldMissionId = oldBattleData.missionId;

		BattleData newbattleData = PVEDataManager.instance.GetNextMission(oldMissionId);
				
		if (newbattleData != null)
		{
			int newMissionId = newbattleData.missionId;
			PVEProgressInfo progressInfo = null;
			if (!UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(newMissionId, out progressInfo))
			{
				progressInfo = new PVEProgressInfo();
				progressInfo.missionId = newMissionId;
				progressInfo.chapter = newbattleData.chapter;
				progressInfo.level = newbattleData.level;
				progressInfo.score = 0;
				progressInfo.star = 0;
				progressInfo.locked = false;
				progressInfo.starRecord = 0;
				progressInfo.itemCount = 0;
				progressInfo.comboCount = 0;

				UserProfile.current.gameInfo.pveProgressInfos.Add(newMissionId, progressInfo);
			}

			progressInfo.locked = false;
		}

		// give extra card
		if (oldBattleData.level == 5 || oldBattleData.level == 10)
		{
			Dictionary<string, int> rewards = PVEDataManager.instance.GenerateMissionReward(oldMissionId, true);
			List<ItemInfo> items = new List<ItemInfo>();
			
			foreach (KeyValuePair<string, int> pair in rewards)
			{
				ItemInfo item = new ItemInfo();
				item.id = pair.Key;
				item.count = 1;
				item.type = ItemTypeUtilty.GetType(item.id);
				items.Add(item);
			}
			
			UserProfileManager.instance.ModifyItems(items);

			MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelCompletedTutorialTrigger), BattleManager.Instance.battleData.missionId);
		}
		UserProfileManager.instance.Save();				
	}

	/// <summary>
	/// On a win, moves the level page's static selection forward one level. Once the level index
	/// reaches the size of the first chapter list, it moves to the next chapter's level 1 instead.
	/// For example, level 10 of 10 in chapter 2 of 3 becomes chapter 3, level 1. The chapter index
	/// never goes past the number of chapters.
	/// </summary>
	private void updateNextChapterAndLevel(bool isWin)
	{
		if(isWin)
		{
			if(UIControlLevelPage._currentLevelIndex >= PVEDataManager.instance.chapterList[0].Count)
			{
				if(UIControlLevelPage._currentChapterIndex == PVEDataManager.instance.chapterList.Count)
				{
					UIControlLevelPage._currentChapterIndex = PVEDataManager.instance.chapterList.Count;
				}
				else
				{
					UIControlLevelPage._currentChapterIndex++;
				}
				UIControlLevelPage._currentLevelIndex = 1;
			}
			else
			{
				UIControlLevelPage._currentLevelIndex++;
			}
		}
	}

	/// <summary>
	/// Called by the unlock dialog after it has shown every item, and it continues the exit that
	/// OnClickContinueButton held back.
	/// </summary>
	private void OnAllUnlockedShown()
	{
		StartCoroutine(DelayOnClickContinue());
	}

	/// <summary>
	/// Plays the outro story only after a win and only when a story controller exists, then waits
	/// frame by frame while it plays. After that it closes the result UI, logs the screen change,
	/// fires the level-completed tutorial trigger, hides the battle session and shows the level
	/// page again for chapter battles.
	/// </summary>
	private IEnumerator DelayOnClickContinue()
	{
		if(BattleManager.Instance.currentGameModeEntity.storyController != null
		   && isWin)
		{
			BattleManager.Instance.currentGameModeEntity.PlayOutroStory();
		}

		while(BattleManager.Instance.currentGameModeEntity.storyController != null
			  && BattleManager.Instance.currentGameModeEntity.storyController.OutroStoryState == StoryController.EStoryState.playing)
		{
			yield return 0;
		}

		// Resource update tasks start again once the battle results are being closed.
		MonoSingleton<ResourceManager>.instance.ResumeUpdateTasks();

		MonoSingleton<UIManager>.instance.CloseTop();

		if (BattleManager.Instance.battleData.chapter > 0) 
		{
			MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.CHALLENGE;
		}

		MonoSingleton<AnalyticsLogger>.instance.LogScreen(isWin ? AnalyticsLogger.EScreenType.RESULTS_PVE_WIN : AnalyticsLogger.EScreenType.RESULTS_PVE_LOSE, AnalyticsLogger.EScreenType.CHALLENGE, 
			AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
		
		// for first tutorial completion triggering
		if(isWin || (UserProfile.current.gameInfo.pveProgressInfos.ContainsKey(BattleManager.Instance.battleData.missionId) && UserProfile.current.gameInfo.pveProgressInfos[BattleManager.Instance.battleData.missionId].starRecord > 0))
		{
			MonoSingleton<TutorialManager>.instance.OnTrigger(typeof(PVELevelCompletedTutorialTrigger), BattleManager.Instance.battleData.missionId);
		}
		MonoSingleton<GameManager>.instance.battleSession.SetActive(false);

		if (BattleManager.Instance.battleData.chapter > 0)
		{
			MonoSingleton<UIManager>.instance.GetUIComponent<UIBase>("UISceneLevelPage").Show();
		}
		// Runs last because deactivating this object stops the coroutines running on it, including
		// this one.
		gameObject.SetActive(false);
	}
}
