/*
 * Runs the energy refill dialog, which offers a gem-priced refill, a rewarded video ad and a list
 * of energy shop items. Start wires the buttons, reads the refill amounts and gem cost from
 * GameConfig, and builds the item list once. OnEnable recomputes the button states each time the
 * dialog is shown. The gem path goes from a confirmation panel through StartNetPurchaseGem, which
 * adds energy, spends gems, then syncs energy and consumes a ticket in order. The video path runs
 * through AdvertisementManager callbacks into GetEnergyAdReward, and _hasPlayedAd, _isAdAvailable
 * and _nextAdLeftTime choose the hint shown when the disabled video button is tapped.
 */
using Dobble.Net;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIDialogBuyEnergy : UIBase
{
	/// <summary>
	/// Raised after the gem button is clicked, after an ad reward is granted and when a gem or
	/// video refill animation ends, so listeners can redraw the displayed user info.
	/// </summary>
	public event Callback onRefreshUserInfo;

	[SerializeField]
	private Text _txtEnergyGemBuyNum;

	[SerializeField]
	private Text _txtEnergyVideoAddNum;

	[SerializeField]
	private Text _txtGemCost;

	[SerializeField]
	private Text _txtBuyTips;

	[SerializeField]
	private Button _btnClose;

	[SerializeField]
	private Button _btnGemBuy;

	[SerializeField]
	private Button _btnVideo;

	[SerializeField]
	private Button _btnConfirmBuy;

	[SerializeField]
	private Button _btnConfirmGoShop;

	[SerializeField]
	private GameObject _gemEnoughDialog;

	[SerializeField]
	private GameObject _gemNotEnoughDialog;

	[SerializeField]
	private RectTransform _rtfEnergyVFXEnd;

	[SerializeField]
	private GameObject _energyAddVFX;

	[SerializeField]
	private RectTransform _rtfLayoutCostGem;

	[SerializeField]
	private RectTransform _rtfLayoutVideo;

	/// <summary>
	/// Energy granted by a gem refill; read from GameConfig in Start.
	/// </summary>
	private int _energyGemBuyNum;

	/// <summary>
	/// Gem price of one refill; checked against the balance in OnClickUseGemBuy and deducted in
	/// StartNetPurchaseGem.
	/// </summary>
	private int _gemCostNum;

	private int _energyVideoAddNum;

	/// <summary>
	/// Set when an ad is started, reset in OnEnable; it picks the hint text in the pointer-click
	/// handler.
	/// </summary>
	private bool _hasPlayedAd;

	private bool _isAdAvailable;

	/// <summary>
	/// Ad wait time taken from the ad manager's denied reason and read as seconds by the hint
	/// handler; OnEnable resets it to -1 before IsEnergyAdAvailable fills it again.
	/// </summary>
	private long _nextAdLeftTime = -1L;

	[SerializeField]
	private Transform unlimitedEnergyContainer;

	/// <summary>
	/// Keyed by shop item id so store product ids can be matched to their item for price display; a
	/// repeated id keeps only the last item.
	/// </summary>
	private Dictionary<string, UIControlEnergyItem> dicEnergyItems = new Dictionary<string, UIControlEnergyItem>();

	public static void ShowDialog()
	{
		MonoSingleton<UIManager>.instance.Open("UIDialogBuyEnergy", null);
	}

	public void HileDialog()
	{
		MonoSingleton<UIManager>.instance.Close(this, null);
	}

	private void Start()
	{
		_btnGemBuy.onClick.AddListener(OnClickUseGemBuy);
		_btnVideo.onClick.AddListener(OnClickWatchVideo);
		_btnConfirmBuy.onClick.AddListener(OnClickConfirmBuy);
		_btnConfirmGoShop.onClick.AddListener(OnClickConfirmGoShop);
		_btnClose.onClick.AddListener(OnClickClose);
		// Start runs once per object, so these values are read only once; reopening the dialog
		// keeps them.
		GameConfig.TryGetValue("EnergyRecoverByGem", ref _energyGemBuyNum);
		GameConfig.TryGetValue("GemCostForEnergy", ref _gemCostNum);
		GameConfig.TryGetValue("EnergyRecoverByVideo", ref _energyVideoAddNum);
		// RefreshView prints _gemCostNum, so it must run after the config read above.
		RefreshView();
		GenerateEnergyItems();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Debugger.Log("UIDialogBuyEnergy::OnEnable");
		_txtEnergyGemBuyNum.text = LocalizationManager.Get("LOC_ENERGY_REFILL_FULL");
		MonoSingleton<EnergyManager>.instance.OnEnergyPurchased += UpdateUI;
		// The gem refill is blocked when energy is already full.
		_btnGemBuy.interactable = !MonoSingleton<EnergyManager>.instance.GetIsEnergyFull();
		_nextAdLeftTime = -1L;
		_hasPlayedAd = false;
		_isAdAvailable = IsEnergyAdAvailable();
		_btnVideo.interactable = _isAdAvailable;
		// This listener shows a hint explaining why the ad is unavailable, and it is enabled only
		// when the ad cannot be watched, so tapping the disabled button still gives feedback. It
		// is added here and removed in OnDisable so repeated enables do not stack handlers.
		InputListener inputListener = InputListener.Get(_btnVideo.gameObject);
		inputListener.onPointerClick += OnClickWatchVideo;
		inputListener.enabled = !_isAdAvailable;
		// Any value other than -1 disables both refill buttons, overriding the states set above.
		if (MonoSingleton<EnergyManager>.instance.GetUnlimtedEnergyTimeLeft() != -1)
		{
			_btnVideo.interactable = false;
			_btnGemBuy.interactable = false;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		MonoSingleton<EnergyManager>.instance.OnEnergyPurchased -= UpdateUI;
		InputListener inputListener = InputListener.Get(_btnVideo.gameObject);
		inputListener.onPointerClick -= OnClickWatchVideo;
	}

	/// <summary>
	/// Each Escape press closes one layer: the not-enough panel first, then the confirmation panel,
	/// and only then the dialog itself.
	/// </summary>
	protected override void OnEscape()
	{
		if (_gemNotEnoughDialog.gameObject.activeSelf)
		{
			_gemNotEnoughDialog.gameObject.SetActive(false);
		}
		else if (_gemEnoughDialog.gameObject.activeSelf)
		{
			_gemEnoughDialog.gameObject.SetActive(false);
		}
		else
		{
			OnClickClose();
		}
	}

	/// <summary>
	/// Pause and Resume only hide and show the dialog on top of the base behaviour.
	/// </summary>
	public override void Pause()
	{
		base.Pause();
		Hide();
	}

	public override void Resume()
	{
		base.Resume();
		Show();
	}

	public override void Open(object userData)
	{
		base.Open(userData);
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY;
	}

	public override void Close()
	{
		base.Close();
	}

	/// <summary>
	/// Returns true only when the ad manager reports the "energyVideo" placement ready, the energy
	/// introduction tutorial is completed and energy is not full. As a side effect it stores the
	/// next ad wait time and logs a denial: the provider's reason when the ad is not ready,
	/// otherwise a logic reason. An unfinished tutorial takes precedence over full energy. For
	/// example, an ad that is ready with the tutorial done and energy full returns false and logs
	/// ENERGY_IS_FULL.
	/// </summary>
	private bool IsEnergyAdAvailable()
	{
		AdvertisementCheckStatus deniedReason;
		bool isAdReady = MonoSingleton<AdvertisementManager>.instance.IsAdReady("energyVideo", out deniedReason);
		_nextAdLeftTime = deniedReason.nextAvailableLeftTime;
		bool isTutorialElevenFinished = TutorialProgressRecorder.IsTutorialCompleted(TutorialProgressRecorder.Step.energy_introduction);
		bool isEnergyFull = MonoSingleton<EnergyManager>.instance.GetIsEnergyFull();
		if (!isAdReady)
		{
			MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("energyVideo"), AnalyticsLogger.GetAdsDeniedReason(deniedReason.deniedReason), AnalyticsLogger.AdsDeniedLogicReason.NA);
		}
		else
		{
			AnalyticsLogger.AdsDeniedLogicReason adsDeniedLogicReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
			if (!isTutorialElevenFinished)
			{
				adsDeniedLogicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;
			}
			else if (isEnergyFull)
			{
				adsDeniedLogicReason = AnalyticsLogger.AdsDeniedLogicReason.ENERGY_IS_FULL;
			}
			// Logs only when one of the two branches above changed the reason from NA.
			if (adsDeniedLogicReason != 0)
			{
				MonoSingleton<AnalyticsLogger>.instance.LogAdsDenied(AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId("energyVideo"), AnalyticsLogger.AdsDeniedReason.NA, adsDeniedLogicReason);
			}
		}
		Debugger.Log(string.Format("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}, isEnergyFull = {3}</color>", isAdReady, deniedReason.deniedReason.ToString(), isTutorialElevenFinished, isEnergyFull));
		return isAdReady && isTutorialElevenFinished && !isEnergyFull;
	}

	private void Update()
	{
	}

	private void RefreshView()
	{
		_txtGemCost.text = _gemCostNum.ToString();
		_txtBuyTips.text = LocalizationManager.Get("LOC_ENERGY_REFILL_FULL");
	}

	/// <summary>
	/// Creates an inactive copy of the VFX prefab under the UI root for a coroutine to place and
	/// activate. Scale is reset after reparenting because the one-argument SetParent keeps world
	/// position, which alters the local scale.
	/// </summary>
	private GameObject GenerateVFX()
	{
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(_energyAddVFX);
		gameObject.name = "EnergyVFX";
		gameObject.transform.SetParent(MonoSingleton<UIManager>.instance.uiManagerRoot.transform);
		gameObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);
		return gameObject;
	}

	/// <summary>
	/// Places the effect, activates it at the end of the frame, puts every child renderer on layer
	/// "PVE" with order 1, and tweens it for one second to the end marker. OnVideoBuyVFXEnd then
	/// grants the video refill and closes the dialog.
	/// </summary>
	private IEnumerator VideoAddEnergyVFX(GameObject go, Vector3 startPosition)
	{
		go.transform.position = startPosition;
		yield return new WaitForEndOfFrame();
		go.SetActive(true);
		Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
		Renderer[] array = aryRenderer;
		foreach (Renderer render in array)
		{
			render.sortingLayerName = "PVE";
			render.sortingOrder = 1;
		}
		LTDescr ltdec = LeanTween.moveLocal(go, _rtfEnergyVFXEnd.anchoredPosition, 1f).setOnComplete(OnVideoBuyVFXEnd, go);
	}

	/// <summary>
	/// Same placement and tween as the video effect, but completion goes to OnGemBuyVFXEnd, which
	/// only logs and notifies.
	/// </summary>
	private IEnumerator GemAddEnergyVFX(GameObject go, Vector3 startPosition)
	{
		go.transform.position = startPosition;
		yield return new WaitForEndOfFrame();
		go.SetActive(true);
		Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
		Renderer[] array = aryRenderer;
		foreach (Renderer render in array)
		{
			render.sortingLayerName = "PVE";
			render.sortingOrder = 1;
		}
		LTDescr ltdec = LeanTween.moveLocal(go, _rtfEnergyVFXEnd.anchoredPosition, 1f).setOnComplete(OnGemBuyVFXEnd, go);
	}

	/// <summary>
	/// A server error hides the loading view and stops before any local change, so no energy is
	/// added and no gems are spent. On success, energy is added and gems deducted locally and
	/// saved. Then StartSyncEnergy and StartNetComsumeTicket run one after the other. The sync has
	/// to follow AddRewardEnergy because it sends the profile's current energy.
	/// </summary>
	private IEnumerator StartNetPurchaseGem()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		MonoSingleton<LoadingManager>.instance.UpdateProgress(LocalizationManager.Get("LOC_LOADING"));
		PurchaseEnergyParameter peParam = new PurchaseEnergyParameter();
		AsyncResult<PurchaseEnergyParameter, PurchaseEnergyResult, NetError> peAsync = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<IPurchaseEnergyAPI, PurchaseEnergyParameter, PurchaseEnergyResult>(peParam);
		yield return StartCoroutine(peAsync);
		if (peAsync.hasError)
		{
			Debug.Log(string.Format("<color=red>Purchase Energy failed!</color>"));
			MonoSingleton<LoadingManager>.instance.HideLoading();
			yield break;
		}
		MonoSingleton<LoadingManager>.instance.HideLoading();
		MonoSingleton<EnergyManager>.instance.AddRewardEnergy(_energyGemBuyNum);
		_btnGemBuy.interactable = !MonoSingleton<EnergyManager>.instance.GetIsEnergyFull();
		if (MonoSingleton<EnergyManager>.instance.GetIsEnergyFull())
		{
			_btnVideo.interactable = false;
		}
		UserProfileManager.instance.ModifyGem(-_gemCostNum);
		UserProfileManager.instance.Save();
		MonoSingleton<AnalyticsLogger>.instance.headerProperties.UpdateEvent(ETrackEvent.AddGemSpent, _gemCostNum);
		MonoSingleton<AnalyticsLogger>.instance.StartCoroutine(MonoSingleton<AnalyticsLogger>.instance.StartSyncLtdHeader());
		List<string> dailyMissionMessages = new List<string>();
		DailyMissonController instance = MonoSingleton<DailyMissonController>.instance;
		List<string> target = dailyMissionMessages;
		// Counts one gem purchase toward daily missions; any messages it produces are collected
		// into the list and shown by the task message control.
		instance.UpdateMission(EMissionType.make_x_purchase_with_gem, DailyMissonController.ECompareType.None, 0, "-1", 1, target);
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionMessages);
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
		// The animation is started without waiting, so the network sync below runs while it plays.
		StartCoroutine(GemAddEnergyVFX(GenerateVFX(), _txtEnergyGemBuyNum.transform.position));
		yield return StartCoroutine(StartSyncEnergy());
		yield return StartCoroutine(StartNetComsumeTicket());
	}

	/// <summary>
	/// Failure is only logged; the energy and gems already changed locally are left as they are.
	/// </summary>
	private IEnumerator StartNetComsumeTicket()
	{
		ConsumeTicketParameter ctParam = new ConsumeTicketParameter();
		AsyncResult<ConsumeTicketParameter, ConsumeTicketResult, NetError> ctAsync = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<IConsumeTicketAPI, ConsumeTicketParameter, ConsumeTicketResult>(ctParam);
		yield return StartCoroutine(ctAsync);
		if (ctAsync.hasError)
		{
			Debug.Log(string.Format("<color=red>comsume ticket failed!</color>"));
		}
		else
		{
			Debug.Log(string.Format("<color=green>comsume ticket success!</color>"));
		}
	}

	private IEnumerator StartSyncEnergy()
	{
		SyncDataParameter sdParam = new SyncDataParameter();
		// Sends the client's current energy value, which already includes any reward just added.
		sdParam.energy = UserProfile.current.gameInfo.energy;
		AsyncResult<SyncDataParameter, SyncDataResult, NetError> sdAsync = MonoSingleton<Dobble.Net.NetworkManager>.instance.SendMessage<ISyncDataAPI, SyncDataParameter, SyncDataResult>(sdParam);
		yield return StartCoroutine(sdAsync);
		if (sdAsync.hasError)
		{
			Debug.Log(string.Format("<color=red>sync energy failed!</color>"));
		}
		else
		{
			Debug.Log(string.Format("<color=green>sync energy success!</color>"));
		}
	}

	/// <summary>
	/// The screen type check runs after CloseTop, so it reads whatever screen type is current once
	/// this dialog is closed.
	/// </summary>
	private void OnClickClose()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
		MonoSingleton<UIManager>.instance.CloseTop();
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
		if (MonoSingleton<UIManager>.instance.TopScreenType == AnalyticsLogger.EScreenType.COLLECTION_DOBBLE)
		{
			EventDispatcher.Instance.DispatchEvent("DisplayDobbleInDobblePanel", true);
		}
	}

	private void OnClickUseGemBuy()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		// A balance equal to the cost counts as enough: 50 gems with a cost of 50 opens the
		// confirmation panel. Nothing is spent until the confirm button is pressed.
		if (UserProfile.current.gameInfo.gem < _gemCostNum)
		{
			_gemNotEnoughDialog.SetActive(true);
		}
		else
		{
			_gemEnoughDialog.SetActive(true);
		}
		if (this.onRefreshUserInfo != null)
		{
			this.onRefreshUserInfo();
		}
	}

	/// <summary>
	/// Disables the button and turns on the hint listener, so later taps explain that the ad was
	/// used. The success and failure callbacks are assigned, replacing any earlier ones, before
	/// ShowAd. Background music is stopped here and restarted by both callbacks.
	/// </summary>
	private void OnClickWatchVideo()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		Debugger.Log("UIDialogBuyEnergy::OnClickWatchVideo");
		AudioManager.Instance.StopBGM();
		_btnVideo.interactable = false;
		_hasPlayedAd = true;
		InputListener.Get(_btnVideo.gameObject).enabled = true;
		MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
		MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
		MonoSingleton<AdvertisementManager>.instance.ShowAd("energyVideo");
	}

	/// <summary>
	/// If the ad was available and has already been played, it shows the text without a time.
	/// Otherwise a positive wait is shown in hours, rounded up: 5400 seconds is 1.5 hours, shown as
	/// 2. Any other case falls back to the text without a time.
	/// </summary>
	private void OnClickWatchVideo(object sender, PointerEventData data)
	{
		Debug.Log("OnClickWatchVideo");
		if (_isAdAvailable && _hasPlayedAd)
		{
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"));
		}
		else if (_nextAdLeftTime > 0)
		{
			TimeSpan timeSpan = TimeSpan.FromSeconds(_nextAdLeftTime);
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_ADS_DISABLE_WITH_TIME"), Mathf.CeilToInt((float)timeSpan.TotalHours)));
		}
		else
		{
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_ADS_DISABLE_WITHOUT_TIME"));
		}
	}

	/// <summary>
	/// Waits two seconds and then runs the success path with empty arguments, granting the reward
	/// without showing an ad.
	/// </summary>
	private IEnumerator DummyWatchVedio()
	{
		yield return new WaitForSeconds(2f);
		OnShowAdSuccess(string.Empty, string.Empty);
	}

	private void OnShowAdSuccess(string placementId, object customArgs)
	{
		AudioManager.Instance.PlayBGM("m_menu");
		StartCoroutine(GetEnergyAdReward());
	}

	private void OnShowAdFailed(string placementId, object customArgs)
	{
		AudioManager.Instance.PlayBGM("m_menu");
	}

	/// <summary>
	/// The video and close buttons stay disabled and the loading view stays up until the effect
	/// finishes, so the dialog cannot be closed mid-reward. Energy is granted only after the
	/// animation. Ad availability is checked again at the end, which also refreshes _nextAdLeftTime
	/// and logs a denial if one applies.
	/// </summary>
	private IEnumerator GetEnergyAdReward()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		_btnVideo.interactable = false;
		_btnClose.interactable = false;
		yield return StartCoroutine(PlayVideoAddEnergyVFX(GenerateVFX(), _txtEnergyVideoAddNum.transform.position));
		MonoSingleton<LoadingManager>.instance.HideLoading();
		MonoSingleton<EnergyManager>.instance.AddRewardEnergy(_energyVideoAddNum);
		UserProfileManager.instance.Save();
		RefreshView();
		// Time parts are joined without separators or padding: 9:05:07.042 gives "95742" after the
		// account id.
		string tx_id = "ad_to_energy_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
		MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.VIDEO_ADS, AnalyticsLogger.EItemFrom.REWARD, AnalyticsLogger.EItemTo.INVENTORY, null, null, "energy", false, "energy", "energy", _energyVideoAddNum, tx_id);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.WATCH_VIDEO_COMPLETE);
		if (this.onRefreshUserInfo != null)
		{
			this.onRefreshUserInfo();
		}
		_btnVideo.interactable = IsEnergyAdAvailable();
		_btnClose.interactable = true;
	}

	/// <summary>
	/// Works like the other effect coroutines, but the tween's completion sets a flag that this
	/// coroutine polls every frame, so a caller can yield until the animation ends. The effect
	/// object is destroyed 0.2 seconds after completion.
	/// </summary>
	private IEnumerator PlayVideoAddEnergyVFX(GameObject go, Vector3 startPosition)
	{
		go.transform.position = startPosition;
		yield return new WaitForEndOfFrame();
		go.SetActive(true);
		Renderer[] aryRenderer = go.GetComponentsInChildren<Renderer>();
		Renderer[] array = aryRenderer;
		foreach (Renderer render in array)
		{
			render.sortingLayerName = "PVE";
			render.sortingOrder = 1;
		}
		bool finished = false;
		LTDescr ltdec = LeanTween.moveLocal(go, _rtfEnergyVFXEnd.anchoredPosition, 1f).setOnComplete(delegate(object vfxObject)
		{
			UnityEngine.Object.Destroy((GameObject)vfxObject, 0.2f);
			finished = true;
		}, go);
		while (!finished)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Completion handler for VideoAddEnergyVFX: grants the video refill, closes the dialog and
	/// logs the completed view.
	/// </summary>
	private void OnVideoBuyVFXEnd(object go)
	{
		UnityEngine.Object.Destroy((GameObject)go, 0.2f);
		MonoSingleton<EnergyManager>.instance.AddRewardEnergy(_energyVideoAddNum);
		HileDialog();
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.WATCH_VIDEO_COMPLETE);
		if (this.onRefreshUserInfo != null)
		{
			this.onRefreshUserInfo();
		}
	}

	private void OnClickConfirmBuy()
	{
		AudioManager.Instance.PlaySFX("SFX_SPEND");
		// The confirmation panel is hidden before the purchase coroutine starts.
		_gemEnoughDialog.SetActive(false);
		StartCoroutine(StartNetPurchaseGem());
	}

	private void OnClickConfirmGoShop()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		_gemNotEnoughDialog.SetActive(false);
		// Opens the shop scrolled to the gem boxes and logs the navigation only if the shop is not
		// already open; otherwise this dialog is simply closed.
		if (!MonoSingleton<UIManager>.instance.IsOpen("UISceneShop"))
		{
			EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 0);
			UISceneShop uISceneShop = (UISceneShop)MonoSingleton<UIManager>.instance.Open("UISceneShop", null);
			uISceneShop.ScrollToGemBoxArea();
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_ENERGY, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON);
			MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "get_more_gems_popup", "not_available");
		}
		else
		{
			HileDialog();
			MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.CLOSE_DIALOG);
		}
	}

	/// <summary>
	/// Both drop records share one transaction id: the first logs hard currency leaving the
	/// inventory, the second logs energy entering it.
	/// </summary>
	private void OnGemBuyVFXEnd(object go)
	{
		UnityEngine.Object.Destroy((GameObject)go, 0.2f);
		Debug.Log(string.Format("<color=green>energy buy: {0}</color>", _energyGemBuyNum));
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE);
		string tx_id = "gem_to_energy_" + UserProfile.current.account.id + "_" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second + DateTime.Now.Millisecond;
		MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", false, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, null, ItemTypeUtilty.GetItemUni("HC"), false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency", _energyGemBuyNum, tx_id);
		MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", true, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, null, "energy", false, "energy", "energy", _energyGemBuyNum, tx_id);
		if (this.onRefreshUserInfo != null)
		{
			this.onRefreshUserInfo();
		}
		EventDispatcher.Instance.DispatchEvent("DisplayDobbleInDobblePanel", true);
	}

	public void OnPlayButtonSFX()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
	}

	/// <summary>
	/// Instantiates the "UIControlEnergyItem" prefab once per energy shop item and parents it
	/// without keeping world position, so the prefab's own layout holds inside the container. Store
	/// prices are applied only when IAPManager is initialized; then each store product whose id
	/// matches an item gets its localized price, and other products are skipped.
	/// </summary>
	private void GenerateEnergyItems()
	{
		List<ShopItem> energyList = MonoSingleton<ShopDataManager>.instance.EnergyList;
		for (int i = 0; i < energyList.Count; i++)
		{
			ShopItem shopItem = energyList[i];
			GameObject gameObject = Resources.Load("UIControlEnergyItem") as GameObject;
			GameObject energyItemObject = (GameObject)UnityEngine.Object.Instantiate(gameObject);
			UIControlEnergyItem component = energyItemObject.GetComponent<UIControlEnergyItem>();
			component.Init(shopItem, true);
			component.GetComponent<RectTransform>().SetParent(unlimitedEnergyContainer, false);
			dicEnergyItems[shopItem.id] = component;
		}
		if (!MonoSingleton<IAPManager>.instance.IsInitialized())
		{
			return;
		}
		foreach (UnityEngine.Purchasing.Product item in IAPManager.m_StoreController.products.all)
		{
			UIControlEnergyItem value = null;
			if (dicEnergyItems.TryGetValue(item.definition.id, out value))
			{
				value.UpdateIapPrice(item.metadata.localizedPriceString);
			}
		}
	}

	/// <summary>
	/// Handler for OnEnergyPurchased while the dialog is enabled; it can disable the video button
	/// but never enables it again.
	/// </summary>
	private void UpdateUI()
	{
		_btnGemBuy.interactable = !MonoSingleton<EnergyManager>.instance.GetIsEnergyFull();
		if (MonoSingleton<EnergyManager>.instance.GetIsEnergyFull())
		{
			_btnVideo.interactable = false;
		}
	}
}
