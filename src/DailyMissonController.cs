/*
 * Tracks a player's daily missions. It builds each day's mission set from config keyed by day and
 * arena, advances progress from gameplay reports, and claims per-mission and cumulative tier
 * rewards through a proxy manager. Init brings the state up to date once server time is known and
 * then sets isInitialized, after which Update watches the end timestamp and regenerates missions
 * when it passes. UpdateTrackInfoMission and UpdateUsedDobbleMission feed UpdateMission, which
 * changes the shared DailyMissionsStatus that the dialog also holds, and uploads it. The reward
 * methods call the server, then grant items, animate them or route mail attachments into the
 * profile, and refresh the reward hints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dobble;
using I2.Loc;

public class DailyMissonController : MonoSingleton<DailyMissonController>
{
	/// <summary>
	/// Selects how UpdateMission treats its paraX argument. UpdateMission tests with equality, so a
	/// combined flag value or None falls through to the accumulating branch.
	/// </summary>
	[Flags]
	public enum ECompareType
	{
		None = 1,
		ParaXless = 2,
		ParaXGreater = 4
	}

	/// <summary>
	/// Backing field for the lazily resolved dialog; it stays null until uiDialogDailyMission is
	/// read.
	/// </summary>
	private UIDialogDailyMissions _uiDialogDailyMission;

	/// <summary>
	/// The current day's status. GenerateMissions replaces it wholesale, the dialog receives the
	/// same reference through missionStatus, and UploadStatus sends it to the server.
	/// </summary>
	private DailyMissionsStatus _DMStatusInfos;

	/// <summary>
	/// IDs already counted toward play_x_types_dobbles in this cycle, so each distinct ID advances
	/// that mission only once. It is cleared when missions regenerate.
	/// </summary>
	private List<string> _dobbleUsedList;

	/// <summary>
	/// 1-based index into the configured day table, computed in GenerateMissions.
	/// </summary>
	private int dayID = -1;

	/// <summary>
	/// Mission IDs chosen from config for the current day and arena. The field stays null until a
	/// config lookup succeeds, and GenerateMissions' analytics loop checks for that.
	/// </summary>
	private List<string> generateMissions;

	/// <summary>
	/// Gates Update's expiry check and the notification query. Only the end of Init sets it true,
	/// and Reset clears it.
	/// </summary>
	private bool isInitialized;

	/// <summary>
	/// Stops Update from regenerating again and again within one expired period; it is cleared only
	/// when a new mission set is actually built.
	/// </summary>
	private bool isFinished;

	/// <summary>
	/// Day count since the fixed start date, recomputed in Init and sent with analytics events.
	/// </summary>
	private int TotalDays = -1;

	/// <summary>
	/// Box ID of the last progress reward claimed. The mail branch of GetProgressReward and
	/// TrackMailReward read it to resolve the box open type and the analytics context, and this
	/// default applies until a box tier is claimed.
	/// </summary>
	private string getRewardBoxID = "Bx_Shop_Bronze";

	public UIDialogDailyMissions uiDialogDailyMission
	{
		get
		{
			// The lookup is retried on every access while it returns null, so a dialog registered
			// later is still picked up.
			if (_uiDialogDailyMission == null)
			{
				_uiDialogDailyMission = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogDailyMissions>("UIDialogdailyMissions");
			}
			return _uiDialogDailyMission;
		}
	}

	public DailyMissionsStatus DMStatusInfos
	{
		get
		{
			return _DMStatusInfos;
		}
		set
		{
			_DMStatusInfos = value;
		}
	}

	public List<string> dobbleUsedList
	{
		get
		{
			return _dobbleUsedList;
		}
		set
		{
			_dobbleUsedList = value;
		}
	}

	private void Awake()
	{
		// Ensures a non-null status exists before any server state is assigned through
		// DMStatusInfos.
		_DMStatusInfos = new DailyMissionsStatus();
	}

	private void Update()
	{
		if (!isInitialized)
		{
			return;
		}
		// Both sides are in milliseconds. If GenerateMissions finds no config for the day and
		// arena, the old status stays and isFinished remains true, so this check does not fire
		// again until Init runs.
		if (TimeManager.instance.serverStampMilliseconds > _DMStatusInfos.endTimestamp && !isFinished)
		{
			isFinished = true;
			// The dialog's current display is closed before the status object is replaced, then
			// rebound to the new one below.
			FinishMissions();
			GenerateMissions();
			if (uiDialogDailyMission != null)
			{
				uiDialogDailyMission.Init(_DMStatusInfos);
				uiDialogDailyMission.missionStatus = _DMStatusInfos;
			}
			Debugger.Log("<color=green> Daily Mission Finish, Regenerate!!!</color>");
		}
	}

	/// <summary>
	/// Only stops the expiry check and notifications; the status data is kept.
	/// </summary>
	public void Reset()
	{
		isInitialized = false;
	}

	/// <summary>
	/// Call after any stored status has been assigned and server time is available. A null or
	/// expired status is regenerated, then progress is recounted from the finished flags so it
	/// agrees with the mission dictionary.
	/// </summary>
	public void Init()
	{
		isInitialized = false;
		TotalDays = GetMissionStartDayDis(TimeUtility.ToDateTimeUTC(TimeManager.instance.serverStampSeconds));
		if (_DMStatusInfos == null)
		{
			Debugger.Log("<color=green>[DailyMission]DailyMission null!! generate new missions!!!</color>");
			GenerateMissions();
		}
		else if (_DMStatusInfos.endTimestamp < TimeManager.instance.serverStampMilliseconds)
		{
			Debugger.Log("<color=green>[DailyMission]DailyMission Expire!! generate new missions!!!</color>");
			GenerateMissions();
		}
		// Example: three missions with two finished give progress 2, whatever progress value was
		// stored before.
		int finishedCount = 0;
		foreach (KeyValuePair<string, MissionStatus> mission in _DMStatusInfos.missions)
		{
			if (mission.Value.isFinished)
			{
				finishedCount++;
			}
		}
		_DMStatusInfos.progress = finishedCount;
		isInitialized = true;
	}

	/// <summary>
	/// Pushes the current status into the dialog; uiDialogDailyMission must resolve to a live
	/// component here.
	/// </summary>
	public void InitStatus()
	{
		uiDialogDailyMission.Init(_DMStatusInfos);
		uiDialogDailyMission.missionStatus = _DMStatusInfos;
	}

	/// <summary>
	/// Computes the next reset instant, picks the day's mission list for the player's current
	/// arena, and builds a fresh status with zeroed progress and no claimed rewards.
	/// </summary>
	private void GenerateMissions()
	{
		DateTime dateTime = default(DateTime);
		DateTime dateTime2 = TimeUtility.ToDateTimeUTC(TimeManager.instance.serverStampSeconds);
		// The reset hour in UTC defaults to 16 and is replaced by the config value when the key
		// exists.
		int value = 16;
		GameConfig.TryGetValue("daily_mission_update_time", ref value);
		// With reset hour 16: at 10:00 UTC the end is 16:00 the same day; at 17:00 UTC, or exactly
		// 16:00, the end is 16:00 the next day, because the test is strictly less-than.
		if (dateTime2 < dateTime2.Date + new TimeSpan(value, 0, 0))
		{
			dateTime = dateTime2.Date + new TimeSpan(value, 0, 0);
		}
		else
		{
			// TimeSpan(1, value, 0, 0) is one day plus value hours.
			dateTime = dateTime2.Date + new TimeSpan(1, value, 0, 0);
		}
		// Converted from seconds to milliseconds to match serverStampMilliseconds.
		long endTimestamp = TimeUtility.UTCToStamp(dateTime) * 1000;
		UnityEngine.Debug.Log("[DailyMission###] end time:" + dateTime);
		// Cycles through the configured days using the current time, not the end time. With 7
		// configured days and a day count of 10, dayID is 10 % 7 + 1 = 4.
		dayID = GetMissionStartDayDis(dateTime2) % DailyMissionConfig.allDailyMissionDic.Count + 1;
		Dictionary<int, List<string>> missions = null;
		List<string> arenaMissions = null;
		// If either the day lookup or the arena lookup fails, the previous status,
		// generateMissions and isFinished are all left unchanged.
		if (DailyMissionConfig.GetArenaToDailyMissionsByDayID(dayID, out missions))
		{
			int arenaByDuelPoint = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
			if (missions.TryGetValue(arenaByDuelPoint, out arenaMissions))
			{
				generateMissions = arenaMissions;
				isFinished = false;
				_DMStatusInfos = new DailyMissionsStatus();
				_DMStatusInfos.arenaID = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
				_DMStatusInfos.dayID = dayID;
				_DMStatusInfos.progress = 0;
				_DMStatusInfos.rewardRecord = 0;
				_DMStatusInfos.endTimestamp = endTimestamp;
				for (int i = 0; i < generateMissions.Count; i++)
				{
					// Missions are keyed by ID, so a repeated ID in the config list collapses into
					// one entry.
					_DMStatusInfos.missions[generateMissions[i]] = new MissionStatus();
					_DMStatusInfos.missions[generateMissions[i]].missionID = generateMissions[i];
					_DMStatusInfos.missions[generateMissions[i]].isFinished = false;
					_DMStatusInfos.missions[generateMissions[i]].isGotReward = false;
					_DMStatusInfos.missions[generateMissions[i]].progress = 0;
				}
				UploadStatus();
			}
		}
		// The used-ID list is reset and uploaded even when no new mission set was built.
		if (dobbleUsedList != null)
		{
			dobbleUsedList.Clear();
		}
		else
		{
			dobbleUsedList = new List<string>();
		}
		UploadDobbleUsedRecord();
		// Logs each mission with a 1-based slot number. After a failed lookup this still iterates
		// the previous list.
		for (int j = 0; generateMissions != null && j < generateMissions.Count; j++)
		{
			MissionTemplateInfo missionTemplate = DailyMissionConfig.GetMissionTemplate(generateMissions[j]);
			MonoSingleton<AnalyticsLogger>.instance.LogDailyQuestAvalible((j + 1).ToString(), missionTemplate.id, missionTemplate.missionType.ToString(), missionTemplate.paraX.ToString(), missionTemplate.paraY, GetRemainTime(), TotalDays.ToString(), PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint));
		}
	}

	/// <summary>
	/// Whole days since 2017-01-01, plus one, with the fraction truncated: 2017-01-01 12:00 gives 0
	/// + 1 = 1, and 2017-01-03 00:00 gives 2 + 1 = 3.
	/// </summary>
	private static int GetMissionStartDayDis(DateTime time)
	{
		DateTime dateTime = new DateTime(2017, 1, 1);
		int result = (int)(time - dateTime).TotalDays + 1;
		return result;
	}

	public void FinishMissions()
	{
		if (uiDialogDailyMission != null)
			uiDialogDailyMission.Over();
	}

	/// <summary>
	/// Reports one match's counters. Each combo size from 2 to 16 goes out with paraY set to that
	/// size as a string, so only missions whose paraY equals it advance. Nothing is uploaded here;
	/// UploadStatus has to run separately for the progress to reach the server.
	/// </summary>
	public void UpdateTrackInfoMission(TrackCollectionInfo trackInfo, List<string> messages = null)
	{
		int triggerCount = trackInfo.playerCombosCount_02;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "2", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_03;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "3", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_04;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "4", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_05;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "5", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_06;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "6", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_07;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "7", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_08;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "8", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_09;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "9", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_10;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "10", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_11;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "11", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_12;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "12", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_13;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "13", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_14;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "14", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_15;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "15", triggerCount, messages, false);
		triggerCount = trackInfo.playerCombosCount_16;
		UpdateMission(EMissionType.make_x_time_y_combo, ECompareType.None, 0, "16", triggerCount, messages, false);
		// A combo of size n counts n matched symbols, so two 3-combos and one 5-combo give 2*3 +
		// 1*5 = 11.
		int triggerCount2 = trackInfo.playerCombosCount_02 * 2 + trackInfo.playerCombosCount_03 * 3 + trackInfo.playerCombosCount_04 * 4 + trackInfo.playerCombosCount_05 * 5 + trackInfo.playerCombosCount_06 * 6 + trackInfo.playerCombosCount_07 * 7 + trackInfo.playerCombosCount_08 * 8 + trackInfo.playerCombosCount_09 * 9 + trackInfo.playerCombosCount_10 * 10 + trackInfo.playerCombosCount_11 * 11 + trackInfo.playerCombosCount_12 * 12 + trackInfo.playerCombosCount_13 * 13 + trackInfo.playerCombosCount_14 * 14 + trackInfo.playerCombosCount_15 * 15 + trackInfo.playerCombosCount_16 * 16;
		triggerCount = triggerCount2;
		List<string> messages2 = messages;
		UpdateMission(EMissionType.match_x_symbols, ECompareType.None, 0, "-1", triggerCount, messages2, false);
		triggerCount = trackInfo.playerDobbleActivationCount;
		messages2 = messages;
		UpdateMission(EMissionType.use_x_time_dobble_power, ECompareType.None, 0, "-1", triggerCount, messages2, false);
	}

	/// <summary>
	/// Counts distinct IDs only, and a repeated ID is ignored. A new ID uploads both the status
	/// (isAutoSyc true) and the used list.
	/// </summary>
	public void UpdateUsedDobbleMission(string dobbleID, List<string> messages = null)
	{
		if (_dobbleUsedList == null)
		{
			_dobbleUsedList = new List<string>();
		}
		if (!_dobbleUsedList.Contains(dobbleID))
		{
			List<string> messages2 = messages;
			UpdateMission(EMissionType.play_x_types_dobbles, ECompareType.None, 0, "-1", 1, messages2, true);
			_dobbleUsedList.Add(dobbleID);
			UploadDobbleUsedRecord();
		}
	}

	/// <summary>
	/// Scans every mission and updates those whose type and exact paraY string match and that are
	/// not yet finished. It returns early during the tutorial or when triggerCount &lt;= 0; the
	/// compare modes read paraX instead, so their callers still have to pass a positive
	/// triggerCount.
	/// </summary>
	public void UpdateMission(EMissionType type, ECompareType comparetype = ECompareType.None, int paraX = 0, string paraY = "-1", int triggerCount = 1, List<string> messages = null, bool isAutoSyc = true)
	{
		if (MonoSingleton<TutorialManager>.instance.IsInTutorial || triggerCount <= 0)
		{
			return;
		}
		// 1-based position in dictionary enumeration order, reported as the slot in completion
		// analytics.
		int missionNumber = 0;
		foreach (KeyValuePair<string, MissionStatus> mission in DMStatusInfos.missions)
		{
			missionNumber++;
			MissionTemplateInfo missionTemplate = DailyMissionConfig.GetMissionTemplate(mission.Key);
			if (missionTemplate == null)
			{
				Debug.LogError("Can't find :" + mission.Key);
				continue;
			}
			if (missionTemplate.missionType != type || !(missionTemplate.paraY == paraY) || mission.Value.isFinished)
			{
				continue;
			}
			// When paraY names a character or a power, its display name key is used in the
			// description; otherwise paraY itself is passed to localization.
			ItemType type2 = ItemTypeUtilty.GetType(missionTemplate.paraY);
			string value = missionTemplate.paraY;
			if (type2 == ItemType.Dobble)
			{
				value = MonoSingleton<DobbleDataManager>.instance.GetCharacterProperty(missionTemplate.paraY).name;
			}
			else if (type2 == ItemType.Power)
			{
				value = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(missionTemplate.paraY, 1).name;
			}
			// The compare modes overwrite progress with the absolute reported value instead of
			// adding to it. With template paraX 5 under ParaXGreater, a report of 3 sets progress
			// to 3 and a report of 6 finishes the mission. Under ParaXless with target 3, a report
			// of 2 finishes it.
			if (comparetype == ECompareType.ParaXGreater)
			{
				mission.Value.progress = paraX;
				if (paraX >= missionTemplate.paraX)
				{
					mission.Value.isFinished = true;
				}
			}
			else if (comparetype == ECompareType.ParaXless)
			{
				mission.Value.progress = paraX;
				if (paraX <= missionTemplate.paraX)
				{
					mission.Value.isFinished = true;
				}
			}
			else
			{
				// Example: progress 4 plus trigger 3 gives 7 against a target of 6, so the mission
				// finishes; progress can end above the target.
				mission.Value.progress += triggerCount;
				if (mission.Value.progress >= missionTemplate.paraX)
				{
					mission.Value.isFinished = true;
				}
			}
			Debugger.Log(string.Format("[Mission######]{0}:{1}", mission.Key, mission.Value.progress));
			string text = string.Empty;
			string description = string.Format(LocalizationManager.Get(missionTemplate.descrition), missionTemplate.paraX, LocalizationManager.Get(value));
			if (mission.Value.isFinished)
			{
				// Counts each mission only once toward the global total, because finished missions
				// fail the filter above on later calls.
				_DMStatusInfos.progress++;
				UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.MissionReward, true);
				text = string.Format(LocalizationManager.Get("LOC_DM_COMPLETE"), description);
				MonoSingleton<AnalyticsLogger>.instance.LogDailyQuestCompleted(missionNumber.ToString(), mission.Value.missionID, missionTemplate.missionType.ToString(), missionTemplate.paraX.ToString(), missionTemplate.paraY, GetRemainTime(), TotalDays.ToString(), DMStatusInfos.arenaID);
				// The tiers are (threshold, item) pairs and rewardRecord is the number already
				// claimed. The global hint turns on when the next unclaimed tier's threshold is
				// reached, is turned off once every tier is claimed, and is otherwise left as it
				// was.
				List<Tuple<int, ItemInfo>> missionRewardList = DailyMissionConfig.GetMissionRewardList(DMStatusInfos.arenaID);
				int progress = DMStatusInfos.progress;
				if (DMStatusInfos.rewardRecord < missionRewardList.Count)
				{
					if (progress >= missionRewardList[DMStatusInfos.rewardRecord].Item1)
					{
						UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.GlobalReward, true);
					}
				}
				else
				{
					UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.GlobalReward, false);
				}
			}
			else
			{
				// Builds the progress form "description:progress/target", for example ":3/5".
				text = description + string.Format(":{0}/{1}", mission.Value.isFinished ? missionTemplate.paraX : mission.Value.progress, missionTemplate.paraX);
			}
			// Only completion texts are appended, whether or not the type is reach_x_arena.
			if (messages != null)
			{
				if (type == EMissionType.reach_x_arena)
				{
					if (mission.Value.isFinished)
					{
						messages.Add(text);
					}
				}
				else if (mission.Value.isFinished)
				{
					messages.Add(text);
				}
			}
			// Uploads once for each matched mission when auto sync is on.
			if (isAutoSyc)
			{
				UploadStatus();
			}
		}
	}

	/// <summary>
	/// Starts the upload on the proxy's coroutine runner and does not wait for it; the callback
	/// only logs.
	/// </summary>
	public void UploadStatus()
	{
		MonoSingleton<DailyMissonProxyManager>.instance.StartCoroutine(MonoSingleton<DailyMissonProxyManager>.instance.UploadMissionStatus(DMStatusInfos, delegate
		{
			UnityEngine.Debug.Log("Finish UploadStatus");
		}));
	}

	private void UploadDobbleUsedRecord()
	{
		MonoSingleton<DailyMissonProxyManager>.instance.UploadDobbleUsedList(_dobbleUsedList, delegate
		{
			UnityEngine.Debug.Log("Finish UploadDobbles");
		});
	}

	/// <summary>
	/// Returns null for item types with no case, and for boxes whose ID resolves nowhere. The card
	/// cases index their tables directly rather than through TryGetValue.
	/// </summary>
	public Sprite GetIcon(ItemInfo info)
	{
		Sprite result = null;
		switch (info.type)
		{
		case ItemType.Box:
		{
			RewardBoxTemplateInfo value = null;
			Dictionary<int, ShopBoxDetail> boxDetailsByArena = null;
			// Shop box IDs map per arena to a concrete reward box, resolved with the player's
			// current arena from duel points.
			if (MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(info.id, out boxDetailsByArena))
			{
				int arenaByDuelPoint = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
				ShopBoxDetail boxDetail = null;
				if (boxDetailsByArena.TryGetValue(arenaByDuelPoint, out boxDetail) && GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(boxDetail.boxId, out value))
				{
					result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[value.icon];
				}
			}
			else if (GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(info.id, out value))
			{
				result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[value.icon];
			}
			break;
		}
		case ItemType.Gold:
			result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_monery"];
			break;
		case ItemType.Gem:
			result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_diamond"];
			break;
		case ItemType.Energy:
			result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_energy"];
			break;
		case ItemType.Experience:
			result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["common_icon_exp"];
			break;
		case ItemType.DobbleCard:
		{
			string dobbleId = GamePlayDataManager.instance.dobbleCardInfos[info.id].dobbleId;
			result = MonoSingleton<RewardItemUtil>.instance.CardIcon[MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[dobbleId].icon];
			break;
		}
		case ItemType.PowerCard:
		{
			string powerId = GamePlayDataManager.instance.powerCardInfos[info.id].powerId;
			int skillID = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerId];
			// The level 1 entry of the power's skill supplies the icon.
			result = MonoSingleton<RewardItemUtil>.instance.PowerIcon[MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(skillID, 1)].icon];
			break;
		}
		case ItemType.UnlimitEnergy:
			result = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon["unlinitedenergy_icon"];
			break;
		}
		return result;
	}

	/// <summary>
	/// Returns an empty string for types with no case, such as Box and Experience.
	/// </summary>
	public string GetItemName(ItemInfo info)
	{
		string result = string.Empty;
		switch (info.type)
		{
		case ItemType.Gold:
			result = LocalizationManager.Get("LOC_GOLD");
			break;
		case ItemType.Energy:
			result = LocalizationManager.Get("LOC_ENERGY");
			break;
		case ItemType.Gem:
			result = LocalizationManager.Get("LOC_GEM");
			break;
		case ItemType.DobbleCard:
			result = LocalizationManager.Get(MonoSingleton<DobbleDataManager>.instance.dobbleCharacterDictionary[GamePlayDataManager.instance.dobbleCardInfos[info.id].dobbleId].name);
			break;
		case ItemType.PowerCard:
		{
			string powerId = GamePlayDataManager.instance.powerCardInfos[info.id].powerId;
			int skillID = MonoSingleton<DobbleDataManager>.instance.dobblePowerDictionary[powerId];
			result = LocalizationManager.Get(MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary[new Skill_ID_Level(skillID, 1)].name);
			break;
		}
		case ItemType.UnlimitEnergy:
			result = LocalizationManager.Get("LOC_UNLIMITED_ENERGY_SHORT");
			break;
		}
		return result;
	}

	/// <summary>
	/// Sends the player to the scene where the mission type can be progressed. Types in the last
	/// group, and any type not listed, leave the screen unchanged.
	/// </summary>
	public void GotoScreen(EMissionType type)
	{
		switch (type)
		{
		case EMissionType.wake_dobble_x_time:
		case EMissionType.win_x_arena_matches:
		case EMissionType.play_x_revenge_matches:
		case EMissionType.win_x_times_in_row:
		case EMissionType.make_x_time_y_combo:
		case EMissionType.win_x_time_with_y_dobble:
			MonoSingleton<UIManager>.instance.Goto("UISceneTournament");
			break;
		case EMissionType.open_x_time_y_box:
		case EMissionType.make_x_purchase_with_real_money:
		case EMissionType.make_x_purchase_with_gem:
		case EMissionType.make_x_purchase_with_gold:
		case EMissionType.buy_x_cards:
			MonoSingleton<UIManager>.instance.Goto("UISceneShop");
			break;
		case EMissionType.play_x_times_daily_solo_event:
		case EMissionType.finish_in_top_x_daily_solo_event:
			MonoSingleton<UIManager>.instance.Goto("UISceneEvent");
			break;
		case EMissionType.win_x_boxes_in_arena:
		case EMissionType.use_x_energy:
		case EMissionType.play_x_types_dobbles:
		case EMissionType.win_x_trophies:
			MonoSingleton<UIManager>.instance.Goto("UISceneTournament");
			break;
		case EMissionType.win_x_times_with_y_stars:
		case EMissionType.win_x_time_with_y_bonus:
			MonoSingleton<UIManager>.instance.Goto("UISceneTournament");
			break;
		case EMissionType.win_x_time_in_challenge:
			MonoSingleton<UIManager>.instance.Goto("UISceneStory");
			break;
		case EMissionType.send_energy_to_friends:
			MonoSingleton<UIManager>.instance.Goto("UISceneFriend");
			break;
		case EMissionType.speed_up_arena_box_x_time:
		case EMissionType.player_level_up_x_time:
		case EMissionType.dobble_level_up_x_time:
		case EMissionType.bonus_level_up_x_time:
		case EMissionType.match_x_symbols:
		case EMissionType.reach_x_arena:
		case EMissionType.use_x_time_dobble_power:
			break;
		}
	}

	/// <summary>
	/// Picks the sprite table according to the mission type. A type with no case, or a table that
	/// returns null, falls back to the shop icon.
	/// </summary>
	public Sprite GetMissionIcon(EMissionType type, string titleIcon)
	{
		Sprite sprite = null;
		switch (type)
		{
		case EMissionType.win_x_time_with_y_dobble:
		case EMissionType.play_x_types_dobbles:
		case EMissionType.buy_x_cards:
		case EMissionType.wake_dobble_x_time:
			sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[titleIcon];
			break;
		case EMissionType.win_x_arena_matches:
		case EMissionType.play_x_revenge_matches:
		case EMissionType.win_x_times_in_row:
		case EMissionType.play_x_times_daily_solo_event:
		case EMissionType.make_x_purchase_with_real_money:
		case EMissionType.finish_in_top_x_daily_solo_event:
		case EMissionType.win_x_boxes_in_arena:
		case EMissionType.win_x_time_in_challenge:
		case EMissionType.reach_x_arena:
			sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionLocalIcon[titleIcon];
			break;
		case EMissionType.make_x_time_y_combo:
			sprite = MonoSingleton<RewardItemUtil>.instance.comboIcon[titleIcon];
			break;
		case EMissionType.open_x_time_y_box:
		case EMissionType.make_x_purchase_with_gem:
		case EMissionType.make_x_purchase_with_gold:
		case EMissionType.win_x_times_with_y_stars:
		case EMissionType.use_x_energy:
		case EMissionType.win_x_trophies:
		case EMissionType.send_energy_to_friends:
		case EMissionType.speed_up_arena_box_x_time:
		case EMissionType.player_level_up_x_time:
			sprite = MonoSingleton<RewardItemUtil>.instance.CommonRewardIcon[titleIcon];
			break;
		case EMissionType.win_x_time_with_y_bonus:
			sprite = MonoSingleton<RewardItemUtil>.instance.PowerIcon[titleIcon];
			break;
		case EMissionType.dobble_level_up_x_time:
		case EMissionType.bonus_level_up_x_time:
		case EMissionType.match_x_symbols:
			sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionIcon[titleIcon];
			break;
		case EMissionType.use_x_time_dobble_power:
			sprite = MonoSingleton<RewardItemUtil>.instance.CardIcon[titleIcon];
			break;
		}
		if (sprite == null)
		{
			sprite = MonoSingleton<RewardItemUtil>.instance.dailyMissionLocalIcon["common_shop_icon"];
		}
		return sprite;
	}

	/// <summary>
	/// Schedules the reminder 14400000 ms (4 hours) before the reset, but only if that moment is
	/// still ahead and the daily mission hint is on. Example: end at 20:00 and now 10:00 on the
	/// server clock means notifying in 6 hours, so the date is DateTime.Now plus 21600 s, which
	/// converts the server delay to device-local time.
	/// </summary>
	public bool GetLocalNotificationDailyQuestBoxIsNotOpened(out NotificationInfo notification)
	{
		notification = null;
		if (isInitialized)
		{
			long notifyTimestamp = _DMStatusInfos.endTimestamp - 14400000;
			bool hintState = UIHintController.instance.getHintState(UIHintController.EHint.DailyMission);
			if (notifyTimestamp > TimeManager.instance.serverStampMilliseconds && hintState)
			{
				float millisecondsToNotify = notifyTimestamp - TimeManager.instance.serverStampMilliseconds;
				notification = new NotificationInfo();
				notification.title = string.Empty;
				notification.message = string.Format(LocalizationManager.Get("LOC_DM_NOTIFICATION"));
				notification.date = DateTime.Now.AddSeconds((int)(millisecondsToNotify / 1000f));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns the mission reward hint on when any finished mission is unclaimed; this method never
	/// turns it off.
	/// </summary>
	public bool GetIsHaveReward()
	{
		bool result = false;
		if (_DMStatusInfos != null)
		{
			foreach (KeyValuePair<string, MissionStatus> mission in _DMStatusInfos.missions)
			{
				if (mission.Value.isFinished && !mission.Value.isGotReward)
				{
					UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.MissionReward, true);
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Whole seconds left until the reset, or 0 once it has passed. Integer division truncates, so
	/// 2500 ms gives 2.
	/// </summary>
	public int GetRemainTime()
	{
		if (_DMStatusInfos.endTimestamp > TimeManager.instance.serverStampMilliseconds)
		{
			long remainMilliseconds = _DMStatusInfos.endTimestamp - TimeManager.instance.serverStampMilliseconds;
			int result = (int)(remainMilliseconds / 1000);
			return result;
		}
		return 0;
	}

	/// <summary>
	/// Tiers reached minus tiers claimed. Because the loop keeps the last index whose threshold is
	/// met, ascending thresholds give the count of tiers reached. Thresholds 2, 4, 6 with progress
	/// 5 and one claimed give 2 - 1 = 1.
	/// </summary>
	public int GetRemainUnOpenBox()
	{
		int result = 0;
		if (_DMStatusInfos != null)
		{
			int progress = _DMStatusInfos.progress;
			List<Tuple<int, ItemInfo>> missionRewardList = DailyMissionConfig.GetMissionRewardList(_DMStatusInfos.arenaID);
			int reachedRewardCount = 0;
			for (int i = 0; i < missionRewardList.Count; i++)
			{
				if (progress >= missionRewardList[i].Item1)
				{
					reachedRewardCount = i + 1;
				}
			}
			result = reachedRewardCount - _DMStatusInfos.rewardRecord;
		}
		return result;
	}

	/// <summary>
	/// Claims one mission's reward, taking the item from its template. In the server callback the
	/// mission is marked claimed and the item is granted and saved locally; then the mail
	/// attachment is fetched or the item's fly-in animation plays.
	/// </summary>
	public void GetReward(string missionID, Vector3 position)
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
		List<ItemInfo> rewardList = new List<ItemInfo>();
		MissionTemplateInfo missionTemplate = DailyMissionConfig.GetMissionTemplate(missionID);
		rewardList.Add(missionTemplate.rewardItem);
		MonoSingleton<DailyMissonProxyManager>.instance.StartCoroutine(MonoSingleton<DailyMissonProxyManager>.instance.GetMissionReward(missionID, false, rewardList, delegate(MailInfo mail, DailyMissionsStatus status)
		{
			_DMStatusInfos.missions[missionID].isGotReward = true;
			UserProfileManager.instance.ModifyItems(rewardList);
			UserProfileManager.instance.Save();
			uiDialogDailyMission.missionStatus = _DMStatusInfos;
			UnityEngine.Debug.Log("Finish GetReward");
			if (mail != null)
			{
				MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetMailAttachMent(mail));
				// The handler is subscribed after the fetch starts, and OnFinishGetMailAttachment
				// removes itself once it has run.
				MonoSingleton<PVPProxyManager>.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;
				StartCoroutine(TrackMailReward(mail));
				MonoSingleton<LoadingManager>.instance.HideLoading();
			}
			else
			{
				MonoSingleton<LoadingManager>.instance.HideLoading();
				for (int i = 0; i < rewardList.Count; i++)
				{
					PlayAnimation(position, rewardList[i]);
				}
				AnalyticsLogger.EContext context = AnalyticsLogger.EContext.DAILY_REWARD;
				// Transaction ID built from the account ID and the time-of-day parts joined with
				// no separators.
				string tx_id_box = "daily_quest_box_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
				foreach (ItemInfo item2 in rewardList)
				{
					MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, context, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(item2.id), false, ItemTypeUtilty.GetItemUni(item2.id), ItemTypeUtilty.GetItemType(item2.id).ToString(), item2.count, tx_id_box);
				}
			}
			// Recomputed over all missions so the hint turns off after the last unclaimed reward
			// is taken.
			bool hint = false;
			foreach (KeyValuePair<string, MissionStatus> mission in DMStatusInfos.missions)
			{
				if (mission.Value.isFinished && !mission.Value.isGotReward)
				{
					hint = true;
				}
			}
			UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.MissionReward, hint);
			EventDispatcher.Instance.DispatchEvent("MainMenuHintUpdate");
		}));
	}

	/// <summary>
	/// Claims the 0-based tier record. The callback advances rewardRecord by one instead of setting
	/// it from record, so callers should pass the current rewardRecord.
	/// </summary>
	public void GetProgressReward(int record)
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
		List<ItemInfo> rewardList = new List<ItemInfo>();
		List<Tuple<int, ItemInfo>> missionRewardList = DailyMissionConfig.GetMissionRewardList(DMStatusInfos.arenaID);
		for (int i = 0; i < missionRewardList.Count; i++)
		{
			if (record == i)
			{
				rewardList.Add(missionRewardList[i].Item2);
				if (ItemTypeUtilty.GetType(missionRewardList[i].Item2.id) == ItemType.Box)
				{
					// Remembered for the mail callback and TrackMailReward, which need the box ID
					// after the server replies.
					getRewardBoxID = missionRewardList[i].Item2.id;
					MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, TournamentController.GetContextID(getRewardBoxID), AnalyticsLogger.EGachaSource.DAILY_QUEST);
				}
			}
		}
		MonoSingleton<DailyMissonProxyManager>.instance.StartCoroutine(MonoSingleton<DailyMissonProxyManager>.instance.GetMissionReward(string.Empty, true, rewardList, delegate(MailInfo mail, DailyMissionsStatus status)
		{
			_DMStatusInfos.rewardRecord++;
			UserProfileManager.instance.ModifyItems(rewardList);
			UserProfileManager.instance.Save();
			uiDialogDailyMission.missionStatus = _DMStatusInfos;
			UnityEngine.Debug.Log("Finish GetReward");
			if (mail != null)
			{
				MonoSingleton<PVPProxyManager>.instance.StartCoroutine(MonoSingleton<PVPProxyManager>.instance.RunGetMailAttachMent(mail));
				MonoSingleton<PVPProxyManager>.instance.onFinishGetMailAttachment += OnFinishGetMailAttachment;
				StartCoroutine(TrackMailReward(mail));
				MonoSingleton<LoadingManager>.instance.HideLoading();
				EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
				UISceneOpenBox uISceneOpenBox = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
				uISceneOpenBox.BoxType = UISceneOpenBox.EBoxType.MissionBox;
				// Resolves the shop box to its reward box and parses its open type string into the
				// enum; Enum.Parse throws if the string is not a member name.
				string boxOpenType = GamePlayDataManager.instance.rewardBoxInfos[MonoSingleton<ShopDataManager>.instance.GetBoxID(getRewardBoxID)].boxOpenType;
				uISceneOpenBox.Init(mail.attachements, (UIControlBox.EBoxType)Enum.Parse(typeof(UIControlBox.EBoxType), boxOpenType));
				MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DAILY_QUEST, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX, AnalyticsLogger.ENavActionType.NA, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);
			}
			else
			{
				MonoSingleton<LoadingManager>.instance.HideLoading();
				for (int j = 0; j < rewardList.Count; j++)
				{
					// The field is already set here, because reading uiDialogDailyMission earlier
					// in this callback resolved it.
					PlayAnimation(_uiDialogDailyMission.GetRewardPosition(record), rewardList[j]);
				}
			}
			bool hint = false;
			// The global hint stays on only if the next unclaimed tier's threshold is already met.
			if (_DMStatusInfos.rewardRecord < missionRewardList.Count && _DMStatusInfos.progress >= missionRewardList[_DMStatusInfos.rewardRecord].Item1)
			{
				hint = true;
			}
			UIHintController.instance.SetHint(UIHintController.EDailyMissionHint.GlobalReward, hint);
			EventDispatcher.Instance.DispatchEvent("MainMenuHintUpdate");
		}));
	}

	/// <summary>
	/// Logs each mail attachment for analytics; the coroutine finishes in its first step and never
	/// waits.
	/// </summary>
	private IEnumerator TrackMailReward(MailInfo mailInfo)
	{
		string tx_id_box = "daily_quest_box_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
		foreach (ItemInfo reward in mailInfo.attachements)
		{
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, TournamentController.GetContextID(getRewardBoxID), AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, null, null, ItemTypeUtilty.GetItemUni(reward.id), false, ItemTypeUtilty.GetItemUni(reward.id), ItemTypeUtilty.GetItemType(reward.id).ToString(), reward.count, tx_id_box);
		}
		yield break;
	}

	/// <summary>
	/// Spawns the dialog's flying item under the player info panel. Only Gem and Gold have target
	/// positions, and any other type flies toward Vector3.zero.
	/// </summary>
	private void PlayAnimation(Vector3 startPosition, ItemInfo info)
	{
		Vector3 endPosition = Vector3.zero;
		GameObject gameObject = UnityEngine.Object.Instantiate(_uiDialogDailyMission.flyingItem);
		gameObject.transform.SetParent(MonoSingleton<UIManager>.instance.GetUIComponent<Transform>("UIFixedPlayerInfo"));
		UIFlyingItem component = gameObject.GetComponent<UIFlyingItem>();
		component.imgItem.sprite = GetIcon(info);
		if (info.type == ItemType.Gem)
		{
			endPosition = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").GemGO.GetComponent<RectTransform>().position;
		}
		else if (info.type == ItemType.Gold)
		{
			endPosition = MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").GoldGO.GetComponent<RectTransform>().position;
		}
		if (component != null)
		{
			component.Flying(startPosition, endPosition, info.count);
		}
	}

	/// <summary>
	/// Unsubscribes itself so each subscription handles exactly one attachment result.
	/// </summary>
	private void OnFinishGetMailAttachment(List<ItemInfo> items, List<InventoryItem> inventoryItems)
	{
		MonoSingleton<PVPProxyManager>.instance.onFinishGetMailAttachment -= OnFinishGetMailAttachment;
		StartCoroutine(StartUpdateUserProfile(items, inventoryItems));
		MonoSingleton<LoadingManager>.instance.HideLoading();
	}

	/// <summary>
	/// The unlock listeners stay registered across one frame, so unlock events raised while the
	/// profile updates are captured, and are then removed.
	/// </summary>
	private IEnumerator StartUpdateUserProfile(List<ItemInfo> items, List<InventoryItem> inventoryItems)
	{
		EventDispatcher.Instance.RegistEventListener("DobbleUnlocked", OnDobbleUnlocked);
		EventDispatcher.Instance.RegistEventListener("PowerUnlocked", OnPowerUnlocked);
		UserProfileManager.instance.UpdateItems(items);
		UserProfileManager.instance.UpdateInventory(inventoryItems);
		UserProfileManager.instance.Save();
		yield return null;
		EventDispatcher.Instance.RemoveEventListener("DobbleUnlocked", OnDobbleUnlocked);
		EventDispatcher.Instance.RemoveEventListener("PowerUnlocked", OnPowerUnlocked);
	}

	private void OnDobbleUnlocked(EventBase eb)
	{
		// Adds each unlocked ID once to the shared list that the new-unlock dialog reads; the
		// event value is cast to string.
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
