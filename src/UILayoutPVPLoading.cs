/*
 * Shows the PVP matchup loading screen: player and rival names, stand icons, arena backgrounds and
 * instantiated character models under two root transforms. Enabling it runs the progress bar to
 * 100, sets isFinish, then deactivates the object 0.4 seconds later. Disabling destroys every
 * model created since the last disable. Callers fill the player side with InitPlayer or
 * InitPlayerDobble and the rival side with an InitRival overload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UILayoutPVPLoading : UIBase
{
	[SerializeField]
	private UIControlLoadingProgress uiControlLoading;
	
	//player prop
	[SerializeField]
	private Text _txtPlayerName;
	[SerializeField]
	private Image _imgPlayerDobble;
	[SerializeField]
	private Image _imgPlayerArena;
	
	//rival prop
	[SerializeField]
	private Text _txtRivalName;
	[SerializeField]
	private Image _imgRivalDobble;
	[SerializeField]
	private Image _imgRivalArena;
	[SerializeField]
	private Sprite _spRivalDobbleUnKnown;
	
	//layout
	[SerializeField]
	private Image _imgSpeedLineLeftTop;
	[SerializeField]
	private Image _imgSpeedLineRightBottom;
	[SerializeField]
	private RectTransform _rtfPlayerRoot;
	[SerializeField]
	private RectTransform _rtfRivalRoot;
	/// <summary>
	/// Reset on enable; becomes true when the bar reaches 100, 0.4 seconds before the screen hides
	/// itself.
	/// </summary>
	[HideInInspector]
	public bool isFinish;

	/// <summary>
	/// Models made by CreateDobbleModel, destroyed and cleared in OnDisable.
	/// </summary>
	private List<GameObject> dobbleGOs = new List<GameObject>();

	protected override void OnEnable ()
	{
		base.OnEnable ();
		isFinish = false;
		StartCoroutine(StartInit());
		
		// Speed-line width becomes its height times the screen aspect ratio; a height of 100 on a
		// 1920×1080 screen gives about 177.8.
		_imgSpeedLineLeftTop.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _imgSpeedLineLeftTop.rectTransform.sizeDelta.y * Screen.width / Screen.height);
		_imgSpeedLineRightBottom.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _imgSpeedLineRightBottom.rectTransform.sizeDelta.y * Screen.width / Screen.height);
	}
	
	protected override void OnDisable ()
	{
		base.OnDisable ();
		for(int i = 0; i < dobbleGOs.Count; i++)
		{
			Destroy(dobbleGOs[i]);
		}
		dobbleGOs.Clear();
	}

	/// <summary>
	/// Escape is ignored so the player cannot dismiss the loading screen.
	/// </summary>
	protected override void OnEscape()
	{
		//do nothing
	}

	private IEnumerator StartInit()
	{
		uiControlLoading.Reset ();
		// Sets the bar's target to 100 at speed 0.4; the loop below polls every frame until
		// progress gets there.
		uiControlLoading.UpdateProgress (100);
		uiControlLoading.progressSpeed = 0.4f;
		uiControlLoading.UpdateMessage (LocalizationManager.Get ("LOC_LOADING"));
		
		while (uiControlLoading.progress < 100)
		{
			yield return null;
		}
		uiControlLoading.progress = 100;
		
		isFinish = true;
		yield return new WaitForSeconds (0.4f);
		
		gameObject.SetActive (false);
	}

	private void InitRivalDobble(DobbleInfo info)
	{
		// The dictionary indexer throws KeyNotFoundException for an id with no character data.
		DobbleCharacterProperty dobbleProperty = DobbleDataManager.instance.dobbleCharacterDictionary[info.id];
		
		string dobbleType = dobbleProperty.icon;
		_imgRivalDobble.gameObject.SetActive(true);
		_imgRivalDobble.sprite = RewardItemUtil.instance.StandDobbleIcon[dobbleType];

		CreateDobbleModel(dobbleProperty.artAsset, _rtfRivalRoot, true);

		Sprite background = ResourceManager.instance.GetAsset<Sprite>(dobbleProperty.loadingBG, true, true);
		_imgRivalArena.gameObject.SetActive(true);
		_imgRivalArena.sprite = background;
	}

	private void CreateDobbleModel(string asset, Transform root, bool isRival)
	{
		// A null asset load creates no model and adds nothing to dobbleGOs.
		var loadObj = ResourceManager.instance.GetAsset<UnityEngine.Object>(asset, true, true);
		if(loadObj != null)
		{
			var go = Object.Instantiate(loadObj) as GameObject;
			go.transform.SetParent(root.transform);
			go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			go.transform.localScale = new Vector3(250.0f, 250.0f, 1.0f);

			// The player model is mirrored with negative z scale and turned 180° on y. The rival
			// model gets absolute scale and y 0, so the two sides face each other.
			if (!isRival)
			{
				go.transform.localScale = new Vector3(go.transform.localScale.x, go.transform.localScale.y, -go.transform.localScale.z);
				go.transform.localEulerAngles = new Vector3(go.transform.rotation.eulerAngles.x, 180.0f, go.transform.rotation.eulerAngles.z);
			}
			else
			{
				go.transform.localScale = new Vector3(Mathf.Abs(go.transform.localScale.x), Mathf.Abs(go.transform.localScale.y), Mathf.Abs(go.transform.localScale.z));
				go.transform.localEulerAngles = new Vector3(go.transform.rotation.eulerAngles.x, 0.0f, go.transform.rotation.eulerAngles.z);
			}
			dobbleGOs.Add(go);
		}
	}

	/// <summary>
	/// The rival comes from TournamentController's curDefenderAiPlayerInfo; only its first dobble
	/// is shown, and an empty list leaves the rival images untouched.
	/// </summary>
	public void InitRival(AiPVPPlayerInfo info)
	{
		uiControlLoading.SetIsShowLoading(true);
		
		//rival
		AiPVPPlayerInfo rival = MonoSingleton<TournamentController>.instance.curDefenderAiPlayerInfo;
		_txtRivalName.text = rival.nickName;
		if(rival.dobbles.Count > 0)
		{
			InitRivalDobble(rival.dobbles[0]);
		}
	}
	
	public void InitRival(string rivalName, string dobbleID)
	{
		//rival
		_txtRivalName.text = rivalName;
		
		// A level-1 DobbleInfo is built only to carry the id into InitRivalDobble.
		DobbleInfo info = new DobbleInfo(dobbleID, 1);
		InitRivalDobble(info);
	}

	public void InitPlayer(string name, string ID)
	{
		_txtPlayerName.text = name;

		DobbleCharacterProperty dobbleProperty = DobbleDataManager.instance.dobbleCharacterDictionary[ID];

		string dobbleType = dobbleProperty.icon;
		_imgPlayerDobble.gameObject.SetActive(true);
		_imgPlayerDobble.sprite = RewardItemUtil.instance.StandDobbleIcon[dobbleType];

		CreateDobbleModel(dobbleProperty.artAsset, _rtfPlayerRoot, false);

		Sprite background = ResourceManager.instance.GetAsset<Sprite>(dobbleProperty.loadingBG, true, true);
		_imgPlayerArena.gameObject.SetActive(true);
		_imgPlayerArena.sprite = background;
	}

	public void InitPlayerDobble()
	{
		// Ends up with the last battle id found in the player's dobbleInfos; ids missing from the
		// profile are skipped.
		DobbleInfo info = null;
		List<string> ids = null;
		ids = MonoSingleton<DobbleInBattle>.instance.GetDobbleInBattleID();
		if(ids != null)
		{
			for (int i = 0; i < ids.Count; i++)
			{
				DobbleInfo dobbleInfo;
				if (UserProfile.current.gameInfo.dobbleInfos.TryGetValue(ids[i], out dobbleInfo))
				{
					info = dobbleInfo;
				}
			}
		}
		
		// Defaults to 12 and can be overridden by config. Until that tutorial is completed, a
		// localized placeholder replaces the nickname.
		int dobbleID = 12;
		GameConfig.TryGetValue<int>("daily_reward_active_after_tutorial_id", ref dobbleID);
		if (!TutorialProgressRecorder.IsTutorialCompleted(dobbleID))
		{
			_txtPlayerName.text = LocalizationManager.Get("LOC_REWARD_LIST_YOU");
		}
		else
		{
			_txtPlayerName.text = UserProfile.current.userInfo.nickname;
		}
		
		// No owned battle dobble hides both player images and creates no model.
		if (info == null)
		{
			_imgPlayerDobble.gameObject.SetActive(false);
			_imgPlayerArena.gameObject.SetActive(false);
			return;
		}
		DobbleCharacterProperty dobbleProperty = DobbleDataManager.instance.dobbleCharacterDictionary[info.id];
		
		string dobbleType = dobbleProperty.icon;
		_imgPlayerDobble.gameObject.SetActive(true);
		_imgPlayerDobble.sprite = RewardItemUtil.instance.StandDobbleIcon[dobbleType];
		
		CreateDobbleModel(dobbleProperty.artAsset, _rtfPlayerRoot, false);
		
		Sprite background = ResourceManager.instance.GetAsset<Sprite>(dobbleProperty.loadingBG, true, true);
		_imgPlayerArena.gameObject.SetActive(true);
		_imgPlayerArena.sprite = background;
	}
}
