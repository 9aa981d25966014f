/*
 * Drives the battle-screen UI through a match: at game start it shows the one gameplay panel for
 * the battle type, and when a PVE mission ends it runs a coroutine chain that records progress and
 * rewards locally, optionally syncs with the server, then shows the result menu and updates daily
 * missions. The finish coroutine registers two unlock listeners that collect new IDs into
 * UIDialogNewUnlocked's lists; the offline branch and the last step of the server coroutine remove
 * them. NeedsWaitingForServer is set just before the server coroutine starts, and each of that
 * coroutine's exits clears it. Both the local and server steps add into one rewards dictionary,
 * the same one passed to the result menu.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Scene-level battle UI controller, reached through Instance, that listens to BattleManager's
/// start and finish events.
/// </summary>
public class UIManagerForBattle : MonoBehaviour {
	
	#region Data
	[SerializeField]
	public UIGamePlayControl uiGamePlayControl;
	[SerializeField]
	public UIGameResultMenu uiGameResultMenu;
	[SerializeField]
	public UIDobbleInBattle uiDobbleInbattle;
	[SerializeField]
	public UIControlTimeBonusNew uiControlTimeBonus;
	[SerializeField]
	public UIControlTimeBonusNew uiControlTimeBonusNew;
	[SerializeField]
	private GameObject autoPauseMask;
	public UIDialogPVPMessage MessageInGame;
	/// <summary>
	/// Indexed by the integer value of ELayoutType; SwitchToPanel touches every index from Story's
	/// value up to 4, so each of those entries must exist.
	/// </summary>
	public List<GameObject> panelList = new List<GameObject>();
	public static string sAppRateUrl = string.Empty;
	private static UIManagerForBattle instance;

	protected UIManagerForBattle() {
	}

	/// <summary>
	/// Reflects only the cached reference, which is filled solely by reading Instance.
	/// </summary>
	public static bool IsActive
	{
		get
		{
			return instance != null;
        }
	}
	/// <summary>
	/// Each read searches the scene again and overwrites the cache; if none is found it logs an
	/// error and returns null.
	/// </summary>
	public static UIManagerForBattle Instance
	{
		get
		{
			instance = FindObjectOfType(typeof(UIManagerForBattle)) as UIManagerForBattle;
			if (instance == null)
			{
				Debug.LogError("can't find UIManager");
			}
			return instance;
		}
	}

	/// <summary>
	/// True while the server result coroutine is still running after a win online.
	/// </summary>
	public bool NeedsWaitingForServer { get; private set; }

	/// <summary>
	/// Set only on a win, from whether the mission's starRecord was still zero before this result
	/// raised it.
	/// </summary>
	public bool IsFirstTimeBattle { get; private set; }

	/// <summary>
	/// Requires autoPauseMask to be assigned in the inspector, or both accessors throw.
	/// </summary>
	public bool maskVisible
	{
		get
		{
			return this.autoPauseMask.gameObject.activeSelf;
		}
		set
		{
			this.autoPauseMask.gameObject.SetActive(value);
		}
	}


	#endregion
	
	/// <summary>
	/// BattleManager.Instance must already exist when this component wakes, since both handlers are
	/// attached here.
	/// </summary>
	void Awake(){
		BattleManager.Instance.onGameFinished += this.GameFinished;
		BattleManager.Instance.onGameStarted += this.GameStart;
	}

	/// <summary>
	/// Hides the tap bubble, then picks the follow-up by battle type; PVP duels start no follow-up
	/// here, and daily solo is handed to its own controller's coroutine.
	/// </summary>
	private void GameFinished( GameResult gameResult ){
		MonoSingleton<BubbleManager>.instance.TapMeBubble(false);
		Debugger.Log("-----------UIManagerForBattle.GameFinished");
		if( BattleManager.Instance.battleType == EBattleType.PVP_DUEL ){
		}else if( BattleManager.Instance.battleType == EBattleType.PVE_MISSION ){
			StartCoroutine( this.StartPVEFinisheBattleProcess( gameResult, BattleManager.Instance.battleData ) );
		}else if( BattleManager.Instance.battleType == EBattleType.EVENT_DAILY_SOLO ) {
			StartCoroutine( MonoSingleton<DailySoloEventController>.instance.FinishDailySoloProcess( gameResult, BattleManager.Instance.battleData ) );
			Debug.Log("Daily Solo Finished");
		}
	}
	
	//Register on BattleManager.Instance.onGameStarted
	private void GameStart(){
		// Every battle type closes the fixed player info first; the menu button is hidden while a
		// tutorial is running.
		MonoSingleton<UIManager>.instance.Close("UIFixedPlayerInfo");
		if( BattleManager.Instance.battleType == EBattleType.PVP_DUEL ){
			this.uiGamePlayControl.menuButton.gameObject.SetActive(!MonoSingleton<TutorialManager>.instance.IsInTutorial);
			SwitchToPanel( ELayoutType.Duel );
		}else if( BattleManager.Instance.battleType == EBattleType.PVE_MISSION ){
			this.uiGamePlayControl.menuButton.gameObject.SetActive(!MonoSingleton<TutorialManager>.instance.IsInTutorial);

			SwitchToPanel( ELayoutType.Story );
		} else if (BattleManager.Instance.battleType == EBattleType.EVENT_DAILY_SOLO) {
			this.uiGamePlayControl.menuButton.gameObject.SetActive(!MonoSingleton<TutorialManager>.instance.IsInTutorial);
			// Daily solo also hides the scoreboard, top bar and AI PVP panel before switching
			// layout.
			uiGamePlayControl.uiScoreBoard.SetActiveOrNot(false);
			uiGamePlayControl.imgTopRect.gameObject.SetActive(false);
			uiGamePlayControl.uiPanelAiPVP.gameObject.SetActive(false);
			SwitchToPanel( ELayoutType.EventDailySolo );
		}
	}

	/// <summary>
	/// Activates exactly one panel and deactivates the rest; for example, if the requested type
	/// casts to 2, only panelList[2] is turned on.
	/// </summary>
	private void SwitchToPanel( ELayoutType type ){
		for( ELayoutType temp = ELayoutType.Story ; (int)temp < 5 ; ++temp ){
			if( temp == type ){
				panelList[(int)temp].gameObject.SetActive(true);
			}else{
				panelList[(int)temp].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Adds the event's string value at most once, so repeated unlock events don't duplicate
	/// entries.
	/// </summary>
	private void OnLorvelinUnlocked( EventBase eb ) {
		if( UIDialogNewUnlocked.newDobbles.Contains( (string)eb.eventValue ) == false ) {
			UIDialogNewUnlocked.newDobbles.Add( (string)eb.eventValue );
		}
	}

	/// <summary>
	/// Same de-duplicated add as above, for the power list.
	/// </summary>
	private void OnPowerUnlocked( EventBase eb ) {
		if( UIDialogNewUnlocked.newPowers.Contains( (string)eb.eventValue ) == false ) {
			UIDialogNewUnlocked.newPowers.Add( (string)eb.eventValue );
		}
	}

	/// <summary>
	/// Order: compute the first-win flag, register unlock listeners, apply local results, start the
	/// server sync, reset card sorting, show the result menu, then update daily missions.
	/// </summary>
	private IEnumerator StartPVEFinisheBattleProcess( GameResult result, BattleData battledata ) {
		PVEProgressInfo pveProgressInfo = null;
		// When the mission has no record, TryGetValue leaves pveProgressInfo null, which counts as
		// never won.
		UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(battledata.missionId, out pveProgressInfo);

		// Must be computed here, before StartBattleResultLocal raises starRecord, or a first win
		// would look like a repeat.
		bool isFirstTimeWin = result.isWin && (pveProgressInfo == null || pveProgressInfo.starRecord == 0);
		Dictionary<string,int> rewards = new Dictionary<string,int>();
		// Registered before rewards are applied so unlocks raised while granting them are
		// collected.
		EventDispatcher.Instance.RegistEventListener( "DobbleUnlocked", this.OnLorvelinUnlocked );
		EventDispatcher.Instance.RegistEventListener( "PowerUnlocked", this.OnPowerUnlocked );

		if( result.isWin == true ) {
			// Analytics are sent only on a first-time win of a mission whose chapter is not -1.
			if( battledata.chapter != -1 && isFirstTimeWin ) {
				Dictionary<string, string> pveEvent = new Dictionary<string, string>{
					{ "CHALLENGES_CLASSIC_1", "uji24x" },
					{ "CHALLENGES_CLASSIC_5", "unamiz" },
					{ "CHALLENGES_CLASSIC_10", "dq6vpl" },
					{ "CHALLENGES_CLASSIC_15", "bbx35z" },
					{ "CHALLENGES_CLASSIC_20", "czgobo" },
					{ "CHALLENGES_CLASSIC_25", "x25epr" },
					{ "CHALLENGES_CLASSIC_30", "kceoux" },
					{ "CHALLENGES_SPEED_1", "xde1vz" },
					{ "CHALLENGES_SPEED_5", "36tbsx" },
					{ "CHALLENGES_SPEED_10", "5o09jr" },
					{ "CHALLENGES_SPEED_15", "4nmmj4" },
					{ "CHALLENGES_SPEED_20", "n1wohb" },
					{ "CHALLENGES_SPEED_25", "1q7ywu" },
					{ "CHALLENGES_SPEED_30", "me0mxz" },
					{ "CHALLENGES_COMBOMASTER_1", "2qi6da" },
					{ "CHALLENGES_COMBOMASTER_5", "x84ij0" },
					{ "CHALLENGES_COMBOMASTER_10", "tskmfh" },
					{ "CHALLENGES_COMBOMASTER_15", "1f6u4t" },
					{ "CHALLENGES_COMBOMASTER_20", "nzxbr0" },
					{ "CHALLENGES_COMBOMASTER_25", "oodq9g" },
					{ "CHALLENGES_COMBOMASTER_30", "js6ujm" },
				};
				// The key is the match type, an underscore and the level, so match type
				// CHALLENGES_SPEED at level 5 gives CHALLENGES_SPEED_5; only keys in the table
				// send an Adjust event with the mapped token.
				if( pveEvent.ContainsKey( MonoSingleton<AnalyticsLogger>.instance.GetMatchType( battledata ) + "_" + battledata.level ) ) {
					Debug.Log( "send pve:" + MonoSingleton<AnalyticsLogger>.instance.GetMatchType( battledata ) + "_" + battledata.level );
					com.adjust.sdk.AdjustEvent adjustEvent = new com.adjust.sdk.AdjustEvent(pveEvent[ MonoSingleton<AnalyticsLogger>.instance.GetMatchType( battledata ) + "_" + battledata.level ]);
					com.adjust.sdk.Adjust.trackEvent(adjustEvent);
				}
				// Logs a chapter milestone for every qualifying first win, using the lowercased
				// match type plus level.
				MonoSingleton<AnalyticsLogger>.instance.LogMilestoneEvent( AnalyticsLogger.EMilestoneType.CHAPTER, 
					MonoSingleton<AnalyticsLogger>.instance.GetMatchType(battledata).ToString().ToLower() + "_" +battledata.level );				
			}
			// Waits for the local step so the rewards dictionary is filled before the result menu
			// is shown.
			yield return StartCoroutine( this.StartBattleResultLocal(result,battledata,rewards) );
	
			this.NeedsWaitingForServer = false;
			// Online, the server coroutine is started without waiting on it, so the result menu
			// below opens while the sync is still in progress.
			if( MonoSingleton<Dobble.Net.NetworkManager>.instance.offline == false ) {
				this.NeedsWaitingForServer = true;
				StartCoroutine( this.StartBattleResultServer(result,battledata,rewards) );
			}else{
				EventDispatcher.Instance.RemoveEventListener( "DobbleUnlocked", this.OnLorvelinUnlocked );
				EventDispatcher.Instance.RemoveEventListener( "PowerUnlocked", this.OnPowerUnlocked );
			}
		}
		// Runs for wins and losses alike; null card objects and objects without a Card are skipped
		// in both controllers.
		if( BattleManager.Instance.cardController != null) {
			foreach( GameObject cardGO in BattleManager.Instance.cardController.cardList ) {
				if( cardGO == null ) {
					continue;
				}
				Card card = cardGO.GetComponent<Card>();
				if( card == null ) {
					continue;
				}
				card.SetupSortingOrder( "TopCard", "Symbol", "VFX" );
			}
		}
		if( BattleManager.Instance.cardControllerClassic != null) {
			foreach( GameObject cardGO in BattleManager.Instance.cardControllerClassic.cardList ) {
				if( cardGO == null ) {
					continue;
				}
				Card card = cardGO.GetComponent<Card>();
				if( card == null ) {
					continue;
				}
				card.SetupSortingOrder( "TopCard", "Symbol", "VFX" );
			}
		}

		// Receives the same rewards dictionary that a running server step may still add to.
		this.uiGameResultMenu.ShowGameResultMenu(result,battledata,rewards);

		Debug.Log("-----------------------------------");

		List<string> dailyMissionNotifyMsg = new List<string>();
		// Each card used in the battle updates the used-card mission, appending any notification
		// text to the shared list.
		List<string> lorvelinIDs = MonoSingleton<DobbleInBattle>.instance.GetDobbleInBattleID();
		
		if( lorvelinIDs != null && lorvelinIDs.Count > 0) {
			for( int i = 0 ; i < lorvelinIDs.Count ; ++i ) {
				MonoSingleton<DailyMissonController>.instance.UpdateUsedDobbleMission(lorvelinIDs[i],dailyMissionNotifyMsg);
			}
			List<int> skills = MonoSingleton<DobbleInBattle>.instance.GetDobbleInBattleSkillID();
			for( int i = 0 ; i < skills.Count - 1; ++i ) {
				string powerID = MonoSingleton<DobbleDataManager>.instance.GetStringSkillID(skills[i+1]);
			}
		}
		// Track progress is counted for every result; a win also adds one to the challenge-win
		// mission.
		MonoSingleton<DailyMissonController>.instance.UpdateTrackInfoMission( BattleManager.Instance.trackCollectionInfo, dailyMissionNotifyMsg );
		if( result.isWin == true ) {
			MonoSingleton<DailyMissonController>.instance.UpdateMission( EMissionType.win_x_time_in_challenge, DailyMissonController.ECompareType.None,0,"-1",1,dailyMissionNotifyMsg ,false);
		}
		// Uploads mission state, then hands the collected notifications to the task message panel
		// and shows it.
		MonoSingleton<DailyMissonController>.instance.UploadStatus();
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission( dailyMissionNotifyMsg );
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();

		Debug.Log("-----------------------------------");
	}
	
	static IEnumerator SyncRateFlagCoroutine()
	{
		yield return null;
	}
	
	/// <summary>
	/// Does nothing on a loss; on a win it updates stored progress, unlocks the next mission and
	/// grants local rewards. Stars are rankLevel plus one, so rankLevel 0 gives 1 star.
	/// </summary>
	private IEnumerator StartBattleResultLocal( GameResult result, BattleData battledata, Dictionary<string,int> finalRewards ) {
		bool win = result.isWin;
		int missionId = battledata.missionId;
		bool unlockNext = result.isWin;
		int score = result.gameScoreResult.totalScore;
		int star = (int)result.rankLevel + 1;
		int itemCount = result.itemCount;
		int comboCount = result.combCount;
		
		if( win == true ) {
			
			PVEProgressInfo info = null;
			// A missing record is created with this battle's score and stars but starRecord 0, so
			// it still reads as a first win.
			if( UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out info) == false ) {
				info = new PVEProgressInfo();
				info.missionId = missionId;
				info.chapter = battledata.chapter;
				info.level = battledata.level;
				info.score = score;
				info.star = star;
				info.locked = false;
				info.starRecord = 0;
				UserProfile.current.gameInfo.pveProgressInfos.Add( missionId, info );
			}
			// Read before starRecord is raised below; a later win of the same mission yields
			// false.
			this.IsFirstTimeBattle = info.starRecord == 0;
			// Each stat keeps its best value across plays.
			if( itemCount > info.itemCount ) {
				info.itemCount = itemCount;
			}
			if( comboCount > info.comboCount ) {
				info.comboCount = comboCount;
			}
			if( score > info.score ) {
				info.score = score;
			}
			if( star > info.star ) {
				info.star = star;
			}
			if( star > info.starRecord ) {
				info.starRecord = star;
			}


			// The next mission gets a zeroed record if it has none; its lock is recomputed from
			// player level on every win, so an existing record can be locked again.
			BattleData nextMisson = PVEDataManager.instance.GetNextMission(missionId);
			if( nextMisson != null) {
				int nextMissionId = nextMisson.missionId;
				
				PVEProgressInfo nextInfo = null;
				if( UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(nextMissionId, out nextInfo) == false ) {
					nextInfo = new PVEProgressInfo();
					nextInfo.missionId = nextMissionId;
					nextInfo.chapter = nextMisson.chapter;
					nextInfo.level = nextMisson.level;
					nextInfo.score = 0;
					nextInfo.star = 0;
					nextInfo.starRecord = 0;
					nextInfo.itemCount = 0;
					nextInfo.comboCount = 0;
					UserProfile.current.gameInfo.pveProgressInfos.Add( nextMissionId, nextInfo );
				}
				if(UserProfile.current.gameInfo.level >= nextMisson.needPlayerLever)
				{
					nextInfo.locked = false;
				}else {
					nextInfo.locked = true;
				}
			}
			// The first-time flag is passed through, so first and repeat wins can receive
			// different rewards.
			Dictionary<string,int> localRewards = PVEDataManager.instance.GenerateMissionReward( missionId, this.IsFirstTimeBattle );
			Dictionary<string,int> localSymbols = new Dictionary<string, int>();
			
			string needRemovedKey = string.Empty;
			string needRemovedHCKey = string.Empty;

			// Only the last matching card key and the last gem key are remembered, so at most one
			// of each is removed after the loop.
			foreach( KeyValuePair<string,int> pair in localRewards ) {
				string itemId = pair.Key;
				int itemAmount = pair.Value;

				ItemType type = ItemTypeUtilty.GetType(itemId);
				if( type == ItemType.Symbol ) {
					localSymbols.Add( itemId, itemAmount );
				}
				if( type == ItemType.DobbleCard ) {
					List<DobbleCharacterSet> activatedLorvelinList = MonoSingleton<DobbleDataManager>.instance.GetActivatedCharacter();
					foreach( var lorvelinSet in activatedLorvelinList ) {
						// A card reward is dropped when its id, with "Card" removed, matches an
						// already activated character.
						if( lorvelinSet.id == itemId.Replace("Card",string.Empty) ) {
							needRemovedKey = pair.Key;
						}
					}
				}
				// Gem rewards are removed from the local grant.
				if( type == ItemType.Gem ) {
					needRemovedHCKey = pair.Key;
				}
			}
			if( needRemovedKey.Length > 0 ) {
				localRewards.Remove( needRemovedKey );
			}
			if( needRemovedHCKey.Length > 0 ) {
				localRewards.Remove( needRemovedHCKey );
			}
			
			// An owned symbol is fully turned into gold; a new one keeps one copy and the rest
			// become gold. For example, 3 copies of a new symbol worth 10 keep 1 and add 20 to SC.
			// Symbols without template info stay as they are.
			foreach( KeyValuePair<string,int> pair in localSymbols ) {
				int symbolGold = 0;
				SymbolTemplateInfo symbolInfo = null;
				if( GamePlayDataManager.instance.symbolInfos.TryGetValue( pair.Key, out symbolInfo ) ) {
					if( UserProfile.current.gameInfo.symbolInfos.ContainsKey(pair.Key) ) {
						localRewards.Remove(pair.Key);
						symbolGold = pair.Value * symbolInfo.value;
					}else{
						localRewards[pair.Key] = 1;
						symbolGold = ( pair.Value - 1 ) * symbolInfo.value;
					}
				}
				if( symbolGold > 0 ) {
					if( localRewards.ContainsKey( "SC" ) ) {
						localRewards["SC"] += symbolGold;
					}else{
						localRewards["SC"] = symbolGold;
					}
				}
			}
			
			List<ItemInfo> items = new List<ItemInfo>();
			// Adds into finalRewards; item.count takes the accumulated total for that id, which
			// equals the local amount because finalRewards starts empty.
			foreach( KeyValuePair<string,int> pair in localRewards ) {
				if( finalRewards.ContainsKey( pair.Key ) ) {
					finalRewards[pair.Key] += pair.Value;
				}else{
					finalRewards[pair.Key] = pair.Value;
				}
				ItemInfo item = new ItemInfo();
				item.id = pair.Key;
				item.count = finalRewards[pair.Key];
				item.type = ItemTypeUtilty.GetType(item.id);
				items.Add(item);
			}
			// Applies the items to the profile and saves before any server call is made.
			UserProfileManager.instance.ModifyItems(items);
			UserProfileManager.instance.Save();
		}
		yield break;
	}
	
	/// <summary>
	/// Skipped entirely for tutorials with id below 3, clearing the wait flag.
	/// </summary>
	private IEnumerator StartBattleResultServer( GameResult result, BattleData battledata, Dictionary<string,int> finalRewards ) {
		if ( MonoSingleton<TutorialManager>.instance.IsInTutorial && 
			MonoSingleton<TutorialManager>.instance.currentTutorial.tutorialId < 3 ) {
			this.NeedsWaitingForServer = false;

			yield break;
		}

		Debugger.Log("start to syncdata----------------");
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));

		Dobble.Net.ISyncDataAPI sdApi = Dobble.Net.NetAPI.GetAPI<Dobble.Net.ISyncDataAPI>();
		// Sends a snapshot of the whole profile's progress, currency, cards, powers and symbols.
		Dobble.Net.SyncDataParameter sdParam = new Dobble.Net.SyncDataParameter();
		sdParam.progresses = UserProfile.current.gameInfo.pveProgressInfos;
		sdParam.experience = UserProfile.current.gameInfo.experience;
		sdParam.level = UserProfile.current.gameInfo.level;
		sdParam.gold = UserProfile.current.gameInfo.gold;
		sdParam.energy = UserProfile.current.gameInfo.energy;
		sdParam.dobbles = UserProfile.current.gameInfo.dobbleInfos;
		sdParam.powers = UserProfile.current.gameInfo.powerInfos;
		sdParam.symbols = UserProfile.current.gameInfo.symbolInfos;
		Dobble.Net.AsyncResult<Dobble.Net.SyncDataParameter,
								Dobble.Net.SyncDataResult,
								Dobble.Net.NetError> sdResult = 
				MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.ISyncDataAPI,
								Dobble.Net.SyncDataParameter,
								Dobble.Net.SyncDataResult>(sdParam);
		yield return StartCoroutine(sdResult);
		// On a failed sync the coroutine stops; local results already saved stay as they are.
		if( sdResult.hasError) {
			Debug.Log(string.Format(
				"<color=red>sync data failed!</color>"));
			this.NeedsWaitingForServer = false;
			yield break;
		}
		Debug.Log(string.Format(
			"<color=green>sync data success!</color>"));

		//Get reward mail

		if (!result.isWin) {
			this.NeedsWaitingForServer = false;
			yield break;
		}
		
		// Asks the server for the mission reward mail by chapter, level and mission ids.
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARDMAIL"));
		Dobble.Net.IGetPVEMissionRewardsAPI gemApi =
				Dobble.Net.NetAPI.GetAPI<Dobble.Net.IGetPVEMissionRewardsAPI>();
		Dobble.Net.GetPVEMissionRewardsParameter gemParam =
			new Dobble.Net.GetPVEMissionRewardsParameter();
		gemParam.chapterId = battledata.chapter.ToString();
		gemParam.levelId = battledata.level.ToString();
		gemParam.missionId = battledata.missionId.ToString();
		Dobble.Net.AsyncResult<Dobble.Net.GetPVEMissionRewardsParameter,
								Dobble.Net.GetPVEMissionRewardsResult,
								Dobble.Net.NetError> gemResult = 
				MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.IGetPVEMissionRewardsAPI,
								Dobble.Net.GetPVEMissionRewardsParameter,
								Dobble.Net.GetPVEMissionRewardsResult>(gemParam);
		yield return StartCoroutine(gemResult);
		if( gemResult.hasError) {
			Debug.Log(string.Format(
				"<color=red>get reward mail failed!</color>"));
			this.NeedsWaitingForServer = false;
			yield break;
		}
		// A successful reply without a mail ends the process with nothing more to fetch.
		if ( gemResult.result.mail == null ) {
			Debug.Log(string.Format(
				"<color=green>no result mail!</color>"));
			this.NeedsWaitingForServer = false;
			yield break;
		}
		Debug.Log(string.Format(
			"<color=green>get reward mail success!</color>"));

		// Stored by uniqueKey, replacing any mail with the same key, and saved before attachments
		// are requested.
		UserProfile.current.gameInfo.mailInfos[
			gemResult.result.mail.uniqueKey] = gemResult.result.mail;
		UserProfileManager.instance.Save();

		//Get mail attachments
		if (gemResult.result.mail.attachements.Count == 0) {
			// A mail with no attachments needs no further request.
			Debug.Log(string.Format(
				"<color=green>no attachments</color>"));
			this.NeedsWaitingForServer = false;
			yield break;
		}
		
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_NOT_GETREWARD"));
		Dobble.Net.IGetMailAttachmentsAPI gmaApi =
			Dobble.Net.NetAPI.GetAPI<Dobble.Net.IGetMailAttachmentsAPI>();
		Dobble.Net.GetMailAttachmentsParameter gmaParam = 
			new Dobble.Net.GetMailAttachmentsParameter();
		// Requests the attachments of this single mail only.
		gmaParam.mailIds = new List<string>();
		gmaParam.mailIds.Add(gemResult.result.mail.uniqueKey);
		var gmaResult = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<Dobble.Net.IGetMailAttachmentsAPI,
								Dobble.Net.GetMailAttachmentsParameter,
								Dobble.Net.GetMailAttachmentsResult>(gmaParam);
		Dictionary<string, int> rewards = new Dictionary<string, int>();
		yield return StartCoroutine(gmaResult);
		if( gmaResult.hasError) {
			Debug.Log(string.Format(
				"<color=red>get reward failed!</color>"));
		}else{
			Debug.Log(string.Format(
				"<color=green>get reward success!</color>"));

			// Reward counts come from the mail's attachment list, summing repeated ids; the
			// attachment reply supplies the item and inventory updates below.
			var rewardList = gemResult.result.mail.attachements;
			for (int i = 0; i < rewardList.Count; i++) {
				var item = rewardList[i];
				if( rewards.ContainsKey( item.id ) ) {
					rewards[item.id] += item.count;
				}else{
					rewards[item.id] = item.count;
				}
			}

			// Marks the stored mail as picked so its attachments count as collected.
			UserProfile.current.gameInfo.mailInfos[gmaParam.mailIds[0]].picked = true;
			int gold = 0;
			Dictionary<string,int> symbols = null;
			GameDataHelper.ExchangeExtraSymbolCardsWithGold(rewards,UserProfile.current.gameInfo.symbolInfos,out symbols, out gold);
			// Applies the server's item and inventory lists and saves the profile.
			UserProfileManager.instance.UpdateItems(gmaResult.result.items);
			UserProfileManager.instance.UpdateInventory(gmaResult.result.inventoryItems);
			UserProfileManager.instance.Save();
			
			//reward for PVEmission
			if( rewards.Count > 0) {
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append( "<color=green> reward:" );
				foreach( KeyValuePair<string,int> r in rewards ) {
					sb.AppendFormat( "{0} x {1} ", r.Key, r.Value );
				}
				sb.Append( "</color>" );
				Debug.Log( sb.ToString() );
			}

			// Merged into the same dictionary the result menu received, adding to any amounts
			// already granted locally.
			foreach( KeyValuePair<string,int> pair in rewards ) {
				if( finalRewards.ContainsKey( pair.Key ) ) {
					finalRewards[pair.Key] += pair.Value;
				}else{
					finalRewards[pair.Key] = pair.Value;
				}
			}
		}
		// Waits one frame, then clears the wait flag and removes the unlock listeners; a failed
		// attachment request also reaches this point.
		yield return null;
		this.NeedsWaitingForServer = false;
		EventDispatcher.Instance.RemoveEventListener( "DobbleUnlocked", this.OnLorvelinUnlocked );
		EventDispatcher.Instance.RemoveEventListener( "PowerUnlocked", this.OnPowerUnlocked );
	}
}
