/*
 * Provides a debug-only QA cheat panel. Each GUI frame, when Debugger.IsDEBUG holds, OnGUI draws a
 * toggle at the top right and creates or destroys a cheat menu prefab as that toggle changes. The
 * other methods draw rows of immediate-mode buttons laid out on a grid. Their clicks either edit
 * the local UserProfile and data-manager flags directly, or start coroutines that send a cheat
 * request through NetworkManager. Each network coroutine shows the loading overlay and waits for
 * the request. On failure it hides the overlay; on success it copies the server's item and
 * inventory lists into the profile and saves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CheatSystem : MonoBehaviour
{
	/// <summary>
	/// Static toggle state read and written by OnGUI; being static, it is shared by every instance
	/// of this component.
	/// </summary>
	public static bool isShow = false;
	/// <summary>
	/// Layout sizes in pixels, recomputed from the factors below at each OnGUI pass so the grid
	/// follows screen resizes. On 1920×1080, width is 345.6 (thirds of 115.2), height 86.4,
	/// height_title 32.4 and height_content 54.
	/// </summary>
	float width = Screen.width * width_factor;
	float height = Screen.height * height_factor;
	float height_title = Screen.height * title_height_factor;
	float height_content = Screen.height * 0.05f;
	/// <summary>
	/// height_factor equals title_height_factor plus the 0.05 content factor, so a title strip and
	/// its button strip exactly fill one row.
	/// </summary>
	const float width_factor  = 0.18f;
	const float height_factor = 0.08f;
	const float title_height_factor = 0.03f;

	/// <summary>
	/// Row indexes: each section draws at y = height × its index, e.g. GEM_ORDER 3 puts Add Gem at
	/// y 259.2 on a 1080-pixel-tall screen.
	/// </summary>
	const int STAR_ORDER = 0;
	const int CHAPTER_ORDER = 1;
	const int ENERGY_ORDER = 2;
	const int GEM_ORDER = 3;
	const int GOLD_ORDER = 4;
	const int DOBBLE_TITLE_ORDER = 5;
	const int DOBBLE_ORDER = 6;
	const int POWER_TITLE_ORDER = 7;
	const int POWER_ORDER = 8;
	const int ONE_KEY_ORDER = 9;
	const int DISABLE_TUTORIAL_ORDER = 10;
	const int CLEAN = 11;

	#region cheat for power
	/// <summary>
	/// Ten numeric power ids filled in Start; currPower indexes it, and the arrow buttons clamp to
	/// 0..9, which matches exactly ten entries.
	/// </summary>
	private List<int> powerList = new List<int> ();
	private int currPower;
	private int currDobble;
	/// <summary>
	/// Dobble ids offered by the panel; currDobble indexes it and is clamped to its Count.
	/// </summary>
	private List<string> dobbleList = new List<string> ();
	#endregion

	[SerializeField]
	private GameObject cheatMenuPrefab;
	private UICheatMenu cheatMenu;
	/// <summary>
	/// Last menu state acted on by CheatMenu, so the prefab is created or destroyed only when
	/// isShow changes rather than every frame.
	/// </summary>
	private bool isMenuSettled;

	/// <summary>
	/// Card count requested by the dobble Get More button and by every GetPowerCard call.
	/// </summary>
	const int cardNum = 250;

	#region attributes for dobble
	DobbleCharacterProperty currDobbleProperty = new DobbleCharacterProperty ();
	#endregion

	#region attributes for power
	DobbleSkillProperty currPowerProperty = new DobbleSkillProperty ();
	#endregion

	#region AI PVP
	private AIController aiController;
	/// <summary>
	/// Write-only; the value reaches the menu only at instantiation, so setting it while the menu
	/// is open does not update that menu.
	/// </summary>
	public AIController AiController{
		set{ aiController = value; }
	}
	#endregion

	/// <summary>
	/// Fills both selection lists; until this runs the lists are empty and the dobble and power
	/// rows would index out of range.
	/// </summary>
	void Start ()
	{
		powerList.Add (2001);
		powerList.Add (2002);
		powerList.Add (2003);
		powerList.Add (2004);
		powerList.Add (2005);
		powerList.Add (2006);
		powerList.Add (2007);
		powerList.Add (2008);
		powerList.Add (2009);
		powerList.Add (2010);
		currPower = 0;
		
		dobbleList.Add ("Dobble_1");
		dobbleList.Add ("Dobble_2");
		dobbleList.Add ("Dobble_3");
		dobbleList.Add ("Dobble_4");
		dobbleList.Add ("Dobble_5");
		dobbleList.Add ("Dobble_6");
		dobbleList.Add ("Dobble_7");
		dobbleList.Add ("Dobble_8");
		dobbleList.Add ("Dobble_9");
		dobbleList.Add ("Dobble_10");
		dobbleList.Add ("Dobble_12");
		currDobble = 0;
	}

	void OnGUI ()
	{
		if (!Debugger.IsDEBUG) {
			return;
		}
		// A 100×100 toggle drawn in button style, 100 pixels down from the top right corner.
		isShow = GUI.Toggle (new Rect (Screen.width - 100, 100, 100, 100), isShow, "Cheat for QA","button");
		
		width = Screen.width * width_factor;
		height = Screen.height * height_factor;
		height_title = Screen.height * title_height_factor;
		height_content = Screen.height * 0.05f;
		// Called every frame; CheatMenu itself returns early on frames where the state is
		// unchanged.
		CheatMenu (isShow);
	}

	/// <summary>
	/// The parameter hides the static isShow field. Turning on instantiates the prefab under this
	/// transform and hands it the stored AI controller if one was set. Turning off destroys that
	/// instance, which relies on an earlier on transition having created it.
	/// </summary>
	void CheatMenu(bool isShow){
		if (isMenuSettled == isShow) {
			return;
		}
		isMenuSettled = isShow;
		if (isMenuSettled) {		
			cheatMenu = GameObject.Instantiate (cheatMenuPrefab).GetComponent<UICheatMenu>();
			cheatMenu.transform.SetParent(transform);	
			if (aiController != null) {
				cheatMenu.aiPVPDobbleSelect.SetAiController(aiController);
			}
		} else {
			Destroy (cheatMenu.gameObject);
		}
	}

	/// <summary>
	/// Three thirds of row 0 finish the running battle with one, two or three stars. GUI.Button is
	/// evaluated before the battle check, so all three are always drawn and the check only gates
	/// the action.
	/// </summary>
	private void Star ()
	{
		if (GUI.Button (new Rect (0, height * 0, width / 3, height), "1\nStar") && BattleManager.Instance.gameObject.activeInHierarchy) {
				BattleManager.Instance.StartCoroutine (BattleManager.Instance.FinishGameWith (1));
		}
		if (GUI.Button (new Rect (width / 3, height * 0, width / 3, height), "2\nStar") && BattleManager.Instance.gameObject.activeInHierarchy) {
				BattleManager.Instance.StartCoroutine (BattleManager.Instance.FinishGameWith (2));
		}
		if (GUI.Button (new Rect (width * 2 / 3, height * 0, width / 3, height), "3\nStar") && BattleManager.Instance.gameObject.activeInHierarchy) {
				BattleManager.Instance.StartCoroutine (BattleManager.Instance.FinishGameWith (3));
		}
	}
	
	private void UnlockChapters ()
	{
		// Rebuilds PVE progress from scratch; both collections are cleared first so the keyed Add
		// calls below start from empty collections.
		if (GUI.Button (new Rect (0, height * 1, width, height), "Unlock All\nChapters")) {
			UserProfile.current.gameInfo.pveChapterRewardRecords.Clear ();
			UserProfile.current.gameInfo.pveProgressInfos.Clear ();
			
			// Each chapterList entry is a group of missions; every mission becomes unlocked with
			// three stars, so missionId must be unique across all groups.
			foreach (var level in PVEDataManager.instance.chapterList) {
				PVEProgressInfo progressInfo = null;
				foreach (var data in level) {
					progressInfo = new PVEProgressInfo ();
					progressInfo.missionId = data.missionId;
					progressInfo.chapter = data.chapter;
					progressInfo.level = data.level;
					progressInfo.star = 3;
					progressInfo.locked = false;
					progressInfo.starRecord = 3;
					UserProfile.current.gameInfo.pveProgressInfos.Add (data.missionId, progressInfo);
				}
				// One empty reward record per group, keyed by the chapter of the group's last
				// mission, since progressInfo holds the last one the inner loop created.
				PVEChapterRewardRecordInfo chapterInfo = new PVEChapterRewardRecordInfo ();
				UserProfile.current.gameInfo.pveChapterRewardRecords.Add (progressInfo.chapter, chapterInfo);
			}
		}
	}
	
	private void AddEnergy ()
	{
		// The green title is drawn as a button whose click is ignored, then the previous GUI.color
		// is restored so later controls are not tinted.
		var color = GUI.color;
		GUI.color = Color.green;
		GUI.Button (new Rect (0, height * 2, width, height_title), "Add Energy");
		GUI.color = color;
		// These buttons change energy locally through ModifyEnergy with no server request; -ALL
		// passes the negated current energy, so 7 becomes 0.
		if (GUI.Button (new Rect (0, height * 2 + height_title, width / 3, height_content), "-ALL")) {
			UserProfileManager.instance.ModifyEnergy (-UserProfileManager.instance.energy);
		}
		if (GUI.Button (new Rect (width / 3 * 1, height * 2 + height_title, width / 3, height_content), "1")) {
			UserProfileManager.instance.ModifyEnergy (1);
		}
		if (GUI.Button (new Rect (width / 3 * 2, height * 2 + height_title, width / 3, height_content), "5")) {
			UserProfileManager.instance.ModifyEnergy (5);
		}
	}

	/// <summary>
	/// Server-backed energy grant: the request asks to change item "AP" by count, and the coroutine
	/// waits on the request coroutine before reading hasError.
	/// </summary>
	IEnumerator GetEnergy (int count)
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Get Energy");

		var procParam = new Dobble.Net.CheatParameter ();

		procParam.modifyItemIds = new List<string>(){ "AP" };
		procParam.modifyItemCounts = new List<int>(){ count };

		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI, Dobble.Net.CheatParameter, Dobble.Net.CheatResult> (procParam);

		yield return StartCoroutine (result);
		// On failure the overlay is hidden and no local value changes.
		if (result.hasError) {
			Debug.Log (string.Format ("<color=red>Get Energy failed!</color>"));
			LoadingManager.instance.HideLoading ();
			yield break;
		}
		
		Debug.Log (string.Format ("<color=green>Get Energy success</color>"));
		
		// On success the count is applied locally, then items and inventory are replaced from the
		// server result and the profile saved, before the overlay is hidden.
		UserProfileManager.instance.ModifyEnergy (count);
		UserProfileManager.instance.UpdateItems (result.result.items);
		UserProfileManager.instance.UpdateInventory (result.result.inventoryItems);
		UserProfileManager.instance.Save ();

		LoadingManager.instance.HideLoading ();

	}

	/// <summary>
	/// Unlike AddEnergy, these buttons go through the server via GetGem.
	/// </summary>
	private void AddGem ()
	{
		var color = GUI.color;
		GUI.color = Color.green;
		GUI.Button (new Rect (0, height * 3, width, height_title), "Add Gem");
		GUI.color = color;
		if (GUI.Button (new Rect (0, height * 3 + height_title, width / 3, height_content), "10")) {
			StartCoroutine (GetGem (10));
		}
		if (GUI.Button (new Rect (width / 3, height * 3 + height_title, width / 3, height_content), "100")) {
			StartCoroutine (GetGem (100));
		}
		if (GUI.Button (new Rect (width * 2 / 3, height * 3 + height_title, width / 3, height_content), "1000")) {
			StartCoroutine (GetGem (1000));
		}
	}

	/// <summary>
	/// Same request flow as GetEnergy for item "HC", with ModifyGem applying the count; no progress
	/// text is set here.
	/// </summary>
	IEnumerator GetGem (int count)
	{
		LoadingManager.instance.ShowLoading ();
		
		var procParam = new Dobble.Net.CheatParameter ();
		
		procParam.modifyItemIds = new List<string>(){ "HC" };
		procParam.modifyItemCounts = new List<int>(){ count };
		
		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI,Dobble.Net.CheatParameter, Dobble.Net.CheatResult>(procParam);
		
		yield return StartCoroutine (result);
		if (result.hasError) {
			Debug.Log (string.Format ("<color=red>Get Gem failed!</color>"));
			LoadingManager.instance.HideLoading ();
			yield break;
		}
		
		Debug.Log (string.Format ("<color=green>Get Gem success</color>"));

		UserProfileManager.instance.ModifyGem (count);
		UserProfileManager.instance.UpdateItems (result.result.items);
		UserProfileManager.instance.UpdateInventory (result.result.inventoryItems);
		UserProfileManager.instance.Save ();

		LoadingManager.instance.HideLoading ();
	}

	/// <summary>
	/// Like AddGem, each button starts a server request, here through GetGold.
	/// </summary>
	private void AddGold ()
	{
		var color = GUI.color;
		GUI.color = Color.green;
		GUI.Button (new Rect (0, height * 4, width, height_title), "Add Gold");
		GUI.color = color;
		if (GUI.Button (new Rect (0, height * 4 + height_title, width / 3, height_content), "100")) {
			StartCoroutine (GetGold (100));
		}
		if (GUI.Button (new Rect (width / 3, height * 4 + height_title, width / 3, height_content), "1000")) {
			StartCoroutine (GetGold (1000));
		}
		if (GUI.Button (new Rect (width * 2 / 3, height * 4 + height_title, width / 3, height_content), "10000")) {
			StartCoroutine (GetGold (10000));
		}
	}

	/// <summary>
	/// Same request flow as GetEnergy for item "SC", with ModifyGold applying the count.
	/// </summary>
	IEnumerator GetGold (int count)
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Get Gold");
		
		var procParam = new Dobble.Net.CheatParameter ();
		
		procParam.modifyItemIds = new List<string>(){ "SC" };
		procParam.modifyItemCounts = new List<int>(){ count };

		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI,Dobble.Net.CheatParameter, Dobble.Net.CheatResult>(procParam);
		
		yield return StartCoroutine (result);
		if (result.hasError) {
			Debug.Log (string.Format ("<color=red>Get Gold failed!</color>"));
			LoadingManager.instance.HideLoading ();
			yield break;
		}
		
		Debug.Log (string.Format ("<color=green>Get Gold success</color>"));

		UserProfileManager.instance.ModifyGold (count);
		UserProfileManager.instance.UpdateItems (result.result.items);
		UserProfileManager.instance.UpdateInventory (result.result.inventoryItems);
		UserProfileManager.instance.Save ();

		LoadingManager.instance.HideLoading ();
	}

	/// <summary>
	/// Placed at a fixed y of 500 pixels rather than a row multiple, and changes duel points
	/// locally without a request.
	/// </summary>
	private void AddTrophyPoint ()
	{
		GUI.TextArea (new Rect (0, 500, width, height_title), "Add Trophy Point");
	
		if (GUI.Button (new Rect (0, 500 + height_title, width / 3, height_content), "10")) {
			UserProfileManager.instance.ModifyDuelPoint (10);
		}
		if (GUI.Button (new Rect (width / 3, 500 + height_title, width / 3, height_content), "100")) {
			UserProfileManager.instance.ModifyDuelPoint (100);
		}
		if (GUI.Button (new Rect (width * 2 / 3, 500 + height_title, width / 3, height_content), "1000")) {
				UserProfileManager.instance.ModifyDuelPoint (1000);
		}

	}

	private void UnlockAndLevelUpDobble ()
	{
		// Reads the selected dobble's property every frame, so the dictionary must hold every id
		// in dobbleList.
		currDobbleProperty = DobbleDataManager.instance.dobbleCharacterDictionary [dobbleList [currDobble]];
		GUI.TextArea (new Rect (0, height * 5, width, height_title), currDobbleProperty.name);
		if (GUI.Button (new Rect (0, height * 5 + height_title, width / 2, height_content), "<--")) {
			// Pre-decrement then clamp: at index 0 it becomes -1 and is clamped back to 0;
			// likewise the right arrow stays on the last index.
			currDobble = Mathf.Clamp (--currDobble, 0, dobbleList.Count - 1);
		}
		if (GUI.Button (new Rect (width / 2, height * 5 + height_title, width / 2, height_content), "-->")) {
			currDobble = Mathf.Clamp (++currDobble, 0, dobbleList.Count - 1);
		}
		// Unlock acts only when the dobble is neither flagged active nor already in the profile;
		// it sets both, at level 1, then grants one card.
		if (GUI.Button (new Rect (0, height * 6, width / 2, height), "Unlock") && !currDobbleProperty.isActivated
			&& !UserProfile.current.gameInfo.dobbleInfos.ContainsKey (dobbleList [currDobble])) {
			currDobbleProperty.isActivated = true;
			UserProfile.current.gameInfo.dobbleInfos [dobbleList [currDobble]] = new DobbleInfo (dobbleList [currDobble], 1);
			
			string dobbleCardID = null;
			// Maps Dobble_N to DobbleCard_N for the listed ids; any other id leaves dobbleCardID
			// null.
			switch (dobbleList [currDobble]) {
			case "Dobble_1":
				{
					dobbleCardID = "DobbleCard_1";
					break;
				}
			case "Dobble_2":
				{
					dobbleCardID = "DobbleCard_2";
					break;
				}
			case "Dobble_3":
				{
					dobbleCardID = "DobbleCard_3";
					break;
				}
			case "Dobble_4":
				{
					dobbleCardID = "DobbleCard_4";
					break;
				}
			case "Dobble_5":
				{
					dobbleCardID = "DobbleCard_5";
					break;
				}
			case "Dobble_6":
				{
					dobbleCardID = "DobbleCard_6";
					break;
				}
			case "Dobble_7":
				{
					dobbleCardID = "DobbleCard_7";
					break;
				}
			case "Dobble_8":
				{
					dobbleCardID = "DobbleCard_8";
					break;
				}
			case "Dobble_9":
				{
					dobbleCardID = "DobbleCard_9";
					break;
				}
			case "Dobble_10":
				{
					dobbleCardID = "DobbleCard_10";
					break;
				}
			case "Dobble_12":
				{
					dobbleCardID = "DobbleCard_12";
					break;
				}
			}
			
			StartCoroutine (GetDobbleCard (dobbleCardID, 1));
		}
		// Get More acts only on an activated dobble and requests cardNum (250) cards of the mapped
		// card id.
		if (GUI.Button (new Rect (width / 2, height * 6, width / 2, height), "Get\nMore") && currDobbleProperty.isActivated) {
			string dobbleId = null;
			switch (dobbleList [currDobble]) {
			case "Dobble_1":
				{
					dobbleId = "DobbleCard_1";
					break;
				}
			case "Dobble_2":
				{
					dobbleId = "DobbleCard_2";
					break;
				}
			case "Dobble_3":
				{
					dobbleId = "DobbleCard_3";
					break;
				}
			case "Dobble_4":
				{
					dobbleId = "DobbleCard_4";
					break;
				}
			case "Dobble_5":
				{
					dobbleId = "DobbleCard_5";
					break;
				}
			case "Dobble_6":
				{
					dobbleId = "DobbleCard_6";
					break;
				}
			case "Dobble_7":
				{
					dobbleId = "DobbleCard_7";
					break;
				}
			case "Dobble_8":
				{
					dobbleId = "DobbleCard_8";
					break;
				}
			case "Dobble_9":
				{
					dobbleId = "DobbleCard_9";
					break;
				}
			case "Dobble_10":
				{
					dobbleId = "DobbleCard_10";
					break;
				}
			case "Dobble_12":
				{
					dobbleId = "DobbleCard_12";
					break;
				}
			}
			StartCoroutine (GetDobbleCard (dobbleId, cardNum));
		}
	}

	/// <summary>
	/// Increments the stored level if the dobble is in the profile, then saves. It then sets
	/// equipped and activated only on power-up properties of this character whose level equals the
	/// new level, clearing them on the rest. TryGetValue overwrites the placeholder with null when
	/// the id is missing, so the loop expects the id to be present. All work runs before the single
	/// yield, on the coroutine's first step.
	/// </summary>
	IEnumerator DobbleLevelUp (string dobbleId)
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Dobble Level Up");
		
		DobbleInfo info = null;
		if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue (dobbleId, out info)) {
			info.level++;
		}
		UserProfileManager.instance.Save ();
		LoadingManager.instance.HideLoading ();
		DobbleInfo currentDobbleinfo = new DobbleInfo (string.Empty,1);
		UserProfile.current.gameInfo.dobbleInfos.TryGetValue (dobbleId, out currentDobbleinfo);
		foreach (var skillProperty in DobbleDataManager.instance.dobblePowerUpDictionary.Values) {
			if (currentDobbleinfo.id == skillProperty.characterID) {
				skillProperty.isEquiped = currentDobbleinfo.level == skillProperty.level ? true : false;
				skillProperty.isActivated =  currentDobbleinfo.level == skillProperty.level ? true : false;
			}
		}
		yield return null;
	}


	/// <summary>
	/// The parameter hides the 250 constant, so callers choose the count: Unlock passes 1 and Get
	/// More passes 250.
	/// </summary>
	IEnumerator GetDobbleCard (string dobbleId, int cardNum)
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Get Dobble");
		
		var procParam = new Dobble.Net.CheatParameter ();
		
		procParam.modifyItemIds = new List<string>(){ dobbleId };
		procParam.modifyItemCounts = new List<int>(){ cardNum };
		
		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI,Dobble.Net.CheatParameter, Dobble.Net.CheatResult>(procParam);
		
		yield return StartCoroutine (result);
		if (result.hasError) {
			Debug.Log (string.Format ("<color=red>Get Dobble failed!</color>"));
			LoadingManager.instance.HideLoading ();
			yield break;
		}
		
		Debug.Log (string.Format ("<color=green>Get Dobble success</color>"));
		
		// The level lookup uses the id passed in, a card id here, so a level is bumped only when
		// dobbleInfos holds an entry under that same key.
		DobbleInfo info = null;
		if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue (dobbleId, out info)) {
			info.level++;
		}
		UserProfileManager.instance.UpdateItems (result.result.items);
		UserProfileManager.instance.UpdateInventory (result.result.inventoryItems);
		UserProfileManager.instance.Save ();
		
		LoadingManager.instance.HideLoading ();
	}

	private void UnlockAndLevelUpPower ()
	{
		// Reverse lookup: finds the key whose value equals the selected numeric id; powerId stays
		// null if no entry matches.
		string powerId = null;
		foreach (var config in DobbleDataManager.instance.dobblePowerDictionary) {
			if (config.Value == powerList [currPower]) {
				powerId = config.Key;
				break;
			}
		}
		// Reads the level-1 property of the selected power each frame to show its name and
		// activation.
		currPowerProperty = DobbleDataManager.instance.dobblePowerUpDictionary [new Skill_ID_Level (powerList [currPower], 1)];
		GUI.TextArea (new Rect (0, height * 7, width, height_title), currPowerProperty.name);
		if (GUI.Button (new Rect (0, height * 7 + height_title, width / 2, height_content), "<--")) {
			currPower = Mathf.Clamp (--currPower, 0, 9);
		}
		if (GUI.Button (new Rect (width / 2, height * 7 + height_title, width / 2, height_content), "-->")) {
			currPower = Mathf.Clamp (++currPower, 0, 9);
		}
		// Unlock acts only when the power is neither active nor in the profile; it records it at
		// level 1 and also flags its collection entry, which must exist under powerId.
		if (GUI.Button (new Rect (0, height * 8, width / 2, height), "Unlock") && !currPowerProperty.isActivated
			&& !UserProfile.current.gameInfo.powerInfos.ContainsKey (powerId)) {
			currPowerProperty.isActivated = true;
			UserProfile.current.gameInfo.powerInfos [powerId] = new PowerInfo (powerId, 1);
			DobbleDataManager.instance.dobblePowerDictionaryForCollection[powerId].isActivated = true;
		}
		if (GUI.Button (new Rect (width / 2, height * 8, width / 2, height), "Get\nMore") && currPowerProperty.isActivated) {
			string dobbleID = null;
			// Maps Power_N to PowerCard_N; an unmatched or null powerId leaves dobbleID null.
			switch (powerId) {
			case "Power_1": 
                {
                    dobbleID = "PowerCard_1"; 
                    break;
                }
			case "Power_2": 
                {
                    dobbleID = "PowerCard_2";
                    break;
                }
			case "Power_3": 
				{
                    dobbleID = "PowerCard_3"; 
                    break;
                }
			case "Power_4": 
				{
                    dobbleID = "PowerCard_4";
                    break;
                }
			case "Power_5": 
				{
                	dobbleID = "PowerCard_5"; 
                	break;
                }
			case "Power_6": 
				{
                    dobbleID = "PowerCard_6";
                    break;
                }
			case "Power_7": 
				{
                	dobbleID = "PowerCard_7";
                	break;
                }
			case "Power_8": 
				{
                	dobbleID = "PowerCard_8"; 
                	break;
                }
			case "Power_9": 
				{
                	dobbleID = "PowerCard_9"; 
                	break;
                }
			case "Power_10": 
				{
                	dobbleID = "PowerCard_10"; 
                	break;
                }
			}
            StartCoroutine( GetPowerCard(dobbleID));
        }
	}

	/// <summary>
	/// Mirrors DobbleLevelUp for powers, comparing each characterID with the power id;
	/// currentPowerInfo is null when the id is absent, so the loop expects it present.
	/// </summary>
	IEnumerator PowerLevelUp (string powerId)
	{
		LoadingManager.instance.ShowLoading ();

		Debug.Log (string.Format ("<color=green>power level up success</color>"));

		PowerInfo info = null;
		if (UserProfile.current.gameInfo.powerInfos.TryGetValue (powerId, out info)) {
			info.level++;
		}
		UserProfileManager.instance.Save ();
		LoadingManager.instance.HideLoading ();
		PowerInfo currentPowerInfo = null;
		UserProfile.current.gameInfo.powerInfos.TryGetValue (powerId, out currentPowerInfo);
		foreach (var skillProperty in DobbleDataManager.instance.dobblePowerUpDictionary.Values) {
			if (powerId == skillProperty.characterID) {
				skillProperty.isEquiped = currentPowerInfo.level == skillProperty.level ? true : false;
				skillProperty.isActivated = currentPowerInfo.level == skillProperty.level ? true : false;
			}
		}
		yield return null;
	}

	
	/// <summary>
	/// Always requests the cardNum constant of 250; on success it bumps the level of any powerInfos
	/// entry stored under the card id passed in.
	/// </summary>
	IEnumerator GetPowerCard (string powerId)
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Dobble Level Up");
		
		var procParam = new Dobble.Net.CheatParameter ();
		
		procParam.modifyItemIds = new List<string>(){ powerId };
		procParam.modifyItemCounts = new List<int>(){ cardNum };
		
		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.ICheatAPI,Dobble.Net.CheatParameter, Dobble.Net.CheatResult>(procParam);
		
		yield return StartCoroutine (result);
		if (result.hasError) {
			Debug.Log (string.Format ("<color=red>power level up failed!</color>"));
			LoadingManager.instance.HideLoading ();
			yield break;
		}
		
		Debug.Log (string.Format ("<color=green>power level up success</color>"));
		
		PowerInfo info = null;
		if (UserProfile.current.gameInfo.powerInfos.TryGetValue (powerId, out info)) {
			info.level++;
		}
		UserProfileManager.instance.UpdateItems (result.result.items);
		UserProfileManager.instance.UpdateInventory (result.result.inventoryItems);
		UserProfileManager.instance.Save ();
		
		LoadingManager.instance.HideLoading ();
	}

	private void ResetStarBar ()
	{
		// Finds the level page by object name; chapter becomes the static zero-based chapter index
		// plus one, and stays 0 when the page or its component is missing.
		if (GUI.Button (new Rect (0, height * 7 + 50, width, height), "Reset StarBar")) {
			int chapter = 0;
			UIControlLevelPage uiControlLevelPage = null;
			GameObject LayoutLevelPage = GameObject.Find ("LayoutLevelPage");
			if (LayoutLevelPage != null) {
				uiControlLevelPage = LayoutLevelPage.GetComponent<UIControlLevelPage> ();

			}
			if (uiControlLevelPage != null) {
				chapter = UIControlLevelPage._currentChapterIndex + 1;
			}
		}
	}

	private void OneKeyUnlock ()
	{
		var color = GUI.color;
		GUI.color = Color.red;
		// Red-tinted; the tint is restored after the button block whether or not it was clicked.
		if (GUI.Button (new Rect (0, height * 9, width, height), "OneKey\nUnlock")) {
			// Skips entries already active or recorded so existing levels are kept; the rest start
			// at level 1.
			foreach (var dobble in DobbleDataManager.instance.dobbleCharacterDictionary) {
				if (dobble.Value.isActivated || UserProfile.current.gameInfo.dobbleInfos.ContainsKey (dobble.Key)) {
					continue;
				}
				dobble.Value.isActivated = true;
				UserProfile.current.gameInfo.dobbleInfos [dobble.Key] = new DobbleInfo (dobble.Key, 1);
			}
			foreach (var power in DobbleDataManager.instance.dobblePowerDictionaryForCollection) {
				if (power.Value.isActivated || UserProfile.current.gameInfo.powerInfos.ContainsKey (power.Key)) {
					continue;
				}
				power.Value.isActivated = true;
				UserProfile.current.gameInfo.powerInfos [power.Key] = new PowerInfo (power.Key, 1);
			}

			// Activates every level-1 skill property, across all characters and powers.
			foreach ( var skillProperty in DobbleDataManager.instance.dobblePowerUpDictionary.Values) {
				if (skillProperty.level == 1) {
					skillProperty.isActivated = true;
				}
			}

			// Same chapter rebuild as UnlockChapters, run after the dobble and power unlocks.
			UserProfile.current.gameInfo.pveChapterRewardRecords.Clear ();
			UserProfile.current.gameInfo.pveProgressInfos.Clear ();
			
			foreach (var level in PVEDataManager.instance.chapterList) {
				PVEProgressInfo progressInfo = null;
				foreach (var data in level) {
					progressInfo = new PVEProgressInfo ();
					progressInfo.missionId = data.missionId;
					progressInfo.chapter = data.chapter;
					progressInfo.level = data.level;
					progressInfo.star = 3;
					progressInfo.locked = false;
					progressInfo.starRecord = 3;
					UserProfile.current.gameInfo.pveProgressInfos.Add (data.missionId, progressInfo);
				}
				PVEChapterRewardRecordInfo chapterInfo = new PVEChapterRewardRecordInfo ();
				UserProfile.current.gameInfo.pveChapterRewardRecords.Add (progressInfo.chapter, chapterInfo);
			}
		}
		GUI.color = color;
	}

	private void DisableTutorial ()
	{
		var color = GUI.color;
		GUI.color = Color.yellow;
		// Passes true for every tutorial in the config, then calls UpdateInProgressTutorial with
		// -1, -1.
		if (GUI.Button (new Rect (0, height * 10f, width, height), "Disable\nTutorials")) {
			foreach (var tuto in TutorialConfig.sTutorialDict.Values) {
				TutorialProgressRecorder.UpdateProgress (tuto.tutorialId, true);
			}
			TutorialProgressRecorder.UpdateInProgressTutorial (-1, -1);
		}
		GUI.color = color;
	}

	private void Clean ()
	{
		// Clears tutorial progress first; when offline it only starts NetworkManager.OfflineCheck,
		// otherwise it resets the profile on the server.
		if (GUI.Button (new Rect (0, height * 11, width, height), "Clean!")) {
			TutorialProgressRecorder.ClearProgress ();
			if (Dobble.Net.NetworkManager.instance.offline) {
				StartCoroutine (Dobble.Net.NetworkManager.instance.OfflineCheck ());
			} else {
				StartCoroutine (ResetPlayerProfileProcess ());
			}
		}		
	}

	IEnumerator ResetPlayerProfileProcess ()
	{
		LoadingManager.instance.ShowLoading ();
		LoadingManager.instance.UpdateProgress ("Reset profile");
		var param = new Dobble.Net.ResetProfileParameter ();
		// The reset targets only the current account, whose id is read before the local profile is
		// cleared.
		param.playerIds.Add (UserProfile.current.account.id);
		var result = Dobble.Net.NetworkManager.instance.SendMessage<Dobble.Net.IResetProfileAPI,Dobble.Net.ResetProfileParameter, Dobble.Net.ResetProfileResult>(param, null, null, true, 0, false);
		yield return StartCoroutine (result);
		
		// On failure this cheat object is destroyed, and with it the menu parented under it.
		if (result.hasError) {
			Debug.Log ("<color=red>reset profile failed!</color>");
			LoadingManager.instance.HideLoading ();
			Destroy (this.gameObject);
			yield break;
		}
		
		Debug.Log ("<color=green>reset profile success.</color>");
		
		ResetLocalPlayerProfile ();
		LoadingManager.instance.HideLoading ();
	}
	
	/// <summary>
	/// Order matters: the stored login and profile are deleted before UserProfile.current is
	/// cleared, and the login scene is loaded last, after all local state is gone.
	/// </summary>
	void ResetLocalPlayerProfile ()
	{
		TutorialProgressRecorder.ClearProgress ();
		LoginRecordManager.instance.Delete ();
		UserProfileManager.instance.Delete ();
		UserProfile.current = null;
		Application.LoadLevel ("LoginScene");
	}
}
