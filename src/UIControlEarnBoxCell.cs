/*
 * Shows one arena reward box slot in one of four states: an empty placeholder, a locked box with
 * its cooldown, a box counting down with a gem price to open now, or a box ready to open.
 * SetSlotInfo passes a status to the boxStatus setter. The setter picks the icon and vertical
 * position, then calls InitLayout to choose the state. While the box counts down, Update lowers
 * remainTimeSec once a second and switches to the ready state at zero, and OnApplicationPause
 * recomputes it from server time on resume. Taps on the background and the accelerate button go to
 * onClickArenaBox and onClickAcclerate, together with curSlotID.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlEarnBoxCell : MonoBehaviour
{
	/// <summary>
	/// Vertical anchored position of the box image: boxes whose context is GACHA_ARENA_SMALL use
	/// SMALL_BOX_POSY, and all other boxes use this value.
	/// </summary>
	private const int NORMAL_BOX_POSY = 50;
	private const int SMALL_BOX_POSY = 63;

	[SerializeField]
	private RectTransform _rtfRoot;

	[SerializeField]
	private Image _imgBg;

	[SerializeField]
	private Image _imgBox;

	public Image imgBox {
		get{ return _imgBox; }
	}

	[SerializeField]
	private Text _txtTitle1;

	[SerializeField]
	private Image _imgTitle1Icon;

	[SerializeField]
	private Text _txtTitle2;

	[SerializeField]
	private Text _txtTitle3;

	[SerializeField]
	private Image _imgTitle3Icon;

	[SerializeField]
	private Text _txtOpen;

	[SerializeField]
	private Text _txtEmptySlot;

	[SerializeField]
	private RectTransform _rtfAccelerateRoot;

	[SerializeField]
	private Button _btnAccelerate;

	[SerializeField]
	private Text _txtAcceleteTime;

	[SerializeField]
	private Sprite _spLock;

	[SerializeField]
	private Sprite _spTime;

	[SerializeField]
	private Sprite _spGreenBtn;

	[SerializeField]
	private Sprite _spYellowBtn;

	[SerializeField]
	private Sprite _spDisableBtn;

	[SerializeField]
	private Sprite _spAbleBtn;

	/// <summary>
	/// Looked up from the status's boxIndex; InitLayout reads its cd, so it must be resolved before
	/// InitLayout runs.
	/// </summary>
	private PVPBattleBoxTemplate _boxTemplate;

	private ArenaBoxEarnBoxStatusInfo _boxStatus;

	/// <summary>
	/// True while the box counts down; Update only ticks the timer while this is set, and
	/// OnCoolDownComplete clears it.
	/// </summary>
	private bool isInOpenning;

	private bool _isAdAvailable;

	/// <summary>
	/// Makes Update call OnCoolDownComplete once per countdown; the boxStatus setter resets it.
	/// </summary>
	private bool isTriggerComplete;

	/// <summary>
	/// Seconds left until nextPickTime; the per-second tick, AnimateTimer and the gem price all
	/// work from this value.
	/// </summary>
	private int remainTimeSec;

	private int remainTimeMin;


	/// <summary>
	/// Setting a status rebuilds the whole cell. A null status or a boxIndex of -1 means an empty
	/// slot: the content is hidden, the background uses the disabled sprite and the empty-slot text
	/// is shown.
	/// </summary>
	private ArenaBoxEarnBoxStatusInfo boxStatus {
		get {
			return _boxStatus;
		}

		set { 
			_boxStatus = value;
			// Both flags are cleared so a reused cell does not keep the countdown of its previous
			// box; InitLayout sets isInOpenning again if the new box is opening.
			isTriggerComplete = false;
			isInOpenning = false;
			if (_boxStatus == null || _boxStatus.boxIndex == -1) {
				_rtfRoot.gameObject.SetActive (false);
				_rtfAccelerateRoot.gameObject.SetActive (false);
				_imgBg.sprite = _spDisableBtn;
				_txtEmptySlot.gameObject.SetActive (true);

			} else {
				_rtfRoot.gameObject.SetActive (true);
				_txtEmptySlot.gameObject.SetActive (false);
				_boxTemplate = PVPDataManager.instance.GetArenaBattleBoxTemplate (_boxStatus.boxIndex);
				// The icon name comes from the template's boxID, through the shop's box ID, to the
				// reward box info; if the sprite is missing, "common_big_Box" is used and a
				// warning is logged.
				string spName = GamePlayDataManager.instance.rewardBoxInfos [ShopDataManager.instance.GetBoxID (_boxTemplate.boxID)].icon;
				Sprite icon = null;
				if (!RewardItemUtil.instance.CommonRewardIcon.TryGet (spName, out icon)) {
					Debug.LogWarning ("not find icon:" + spName);
					icon = RewardItemUtil.instance.CommonRewardIcon ["common_big_Box"];
				}
				_imgBox.sprite = icon;
				InitLayout (_boxStatus);
				// Only the y of the box image changes (63 for small arena boxes, 50 for the rest);
				// x is kept.
				if (TournamentController.GetContextID (_boxTemplate.boxID) == AnalyticsLogger.EContext.GACHA_ARENA_SMALL) {
					
					Vector2 rect = _imgBox.rectTransform.anchoredPosition;
					rect.y = SMALL_BOX_POSY;
					_imgBox.rectTransform.anchoredPosition = rect;
				} else {
					Vector2 rect = _imgBox.rectTransform.anchoredPosition;
					rect.y = NORMAL_BOX_POSY;
					_imgBox.rectTransform.anchoredPosition = rect;
				}
			}

		
		}
	}

	public int curSlotID { get; set; }

	/// <summary>
	/// When an ad is available, the InputListener on the accelerate button is disabled, so the hint
	/// in OnClickWatchVideo appears only when no ad can play.
	/// </summary>
	private bool isAdavilable {
		get {
			return _isAdAvailable;
		}
		set {
			
			_isAdAvailable = value;
			var listener = InputListener.Get (_btnAccelerate.gameObject);
			listener.enabled = !_isAdAvailable;
		}
	}

	public int remainTime {
		get{ return remainTimeSec; }
	}

	public Callback<int,ArenaBoxEarnBoxStatusInfo> onClickArenaBox;

	public Callback<int> onClickAcclerate;


	void Start ()
	{
		// The background opens the box. The accelerate button has two handlers: onClick reports
		// acceleration, and a pointer listener shows the no-ads hint.
		InputListener.Get (_imgBg.gameObject).onPointerClick += (obj, data) => {
			OnClickBox ();
		};


		_btnAccelerate.onClick.AddListener (OnClickAccelerate);


		_txtOpen.text = LocalizationManager.Get ("LOC_OPEN");
		_txtEmptySlot.text = LocalizationManager.Get ("LOC_ARENABOX_SLOT");


		InputListener accelerate = InputListener.Get (_btnAccelerate.gameObject);
		accelerate.onPointerClick += OnClickWatchVideo;


	}

	private float updateRate = 1f;

	void Update ()
	{
		if (isInOpenning) {

			// updateRate counts one second of frame time between ticks; at 60 fps, about 60 frames
			// pass before remainTimeSec drops by one.
			updateRate -= Time.deltaTime;
			if (updateRate < 0) {
				updateRate = 1;

				remainTimeSec --;
			
				// At zero the cell switches to the ready state once, and the return skips the
				// label refresh, since those labels are hidden by then.
				if (remainTimeSec <= 0) {
					if (!isTriggerComplete) {
						OnCoolDownComplete ();
						isTriggerComplete = true;
					}
					return;
				}

				_txtTitle1.text = TimeManager.instance.CDFormatStr (remainTimeSec);

				// The gem price is charged per started minute: 61 seconds rounds up to 2 minutes,
				// and 60 seconds to 1.
				_txtTitle3.text = TournamentController.GetOpenNowGemCost (Mathf.CeilToInt (remainTimeSec / 60f)).ToString ();
			}

		}
	}

	/// <summary>
	/// The timer does not advance while the app is paused, so on resume remainTimeSec is recomputed
	/// from nextPickTime; if that time has passed, the cell goes straight to the ready state.
	/// </summary>
	public void OnApplicationPause (bool pause)
	{
		if (!pause && boxStatus != null && boxStatus.isOpenning) {
			// The millisecond difference is divided by 1000 with integer truncation: 90,500 ms
			// left gives 90 seconds.
			remainTimeSec = (int)((_boxStatus.nextPickTime - TimeManager.instance.serverStampMillisecondsBySystem) / 1000L);

			_txtTitle1.text = TimeManager.instance.CDFormatStr (remainTimeSec);

			if (remainTimeSec <= 0) {
				OnCoolDownComplete ();
				return;
			}
		}
	}

	/// <summary>
	/// Ready-to-open state: the countdown stops, the background turns green, only the open text is
	/// shown and the accelerate controls are hidden.
	/// </summary>
	private void OnCoolDownComplete ()
	{
		isInOpenning = false;
		_imgBg.sprite = _spGreenBtn;
		_txtTitle1.gameObject.SetActive (false);
		_txtTitle2.gameObject.SetActive (false);
		_txtTitle3.gameObject.SetActive (false);
		_txtOpen.gameObject.SetActive (true);
		_rtfAccelerateRoot.gameObject.SetActive (false);
	}


	/// <summary>
	/// Chooses among three states: not opening shows a locked box; opening with nextPickTime still
	/// ahead starts the countdown; opening with that time passed shows the box as ready.
	/// </summary>
	private void InitLayout (ArenaBoxEarnBoxStatusInfo boxStatus)
	{
		if (!boxStatus.isOpenning) {
			_rtfAccelerateRoot.gameObject.SetActive (false);
			_imgBg.sprite = _spAbleBtn;
			_txtTitle1.gameObject.SetActive (true);
			_txtTitle2.gameObject.SetActive (true);
			_txtTitle3.gameObject.SetActive (true);
			_txtOpen.gameObject.SetActive (false);
			// cd is treated as minutes here: a cd of 180 is formatted as 10,800 seconds.
			_txtTitle1.text = TimeManager.instance.CDFormatStr ((int)_boxTemplate.cd * 60);
			_imgTitle1Icon.sprite = _spLock;
			_txtTitle2.text = LocalizationManager.Get ("LOC_ARENA") + " " + _boxStatus.arenID;
			_txtTitle3.text = LocalizationManager.Get ("LOC_ARENABOX_LOCKED");
			_imgTitle3Icon.gameObject.SetActive (false);

			_txtTitle2.color = new Color (203 / 255f, 196 / 255f, 208 / 255f);
			_txtTitle3.color = new Color (203 / 255f, 196 / 255f, 208 / 255f);


		} else if (boxStatus.isOpenning) {
			isInOpenning = true;
			if (boxStatus.nextPickTime > TimeManager.instance.serverStampMilliseconds) {
				//开始计时
				_rtfAccelerateRoot.gameObject.SetActive (true);

				// The accelerate button is interactable only when IsBattleAdAvailable returns
				// true, and isAdavilable switches the hint listener to match.
				bool isAvailable = IsBattleAdAvailable ();
				_btnAccelerate.interactable = isAvailable;
				isAdavilable = isAvailable;

				_txtAcceleteTime.text = string.Format (LocalizationManager.Get (LocalizationManager.Get ("LOC_TIME_HOUR")), 1);

				_imgBg.sprite = _spYellowBtn;
				_txtTitle1.gameObject.SetActive (true);
				_txtTitle2.gameObject.SetActive (true);
				_txtTitle3.gameObject.SetActive (true);
				_txtOpen.gameObject.SetActive (false);
				remainTimeSec = (int)((_boxStatus.nextPickTime - TimeManager.instance.serverStampMilliseconds) / 1000L);
				_txtTitle1.text = TimeManager.instance.CDFormatStr (remainTimeSec);

				// Minutes are rounded up in the same way as in Update, so this gem price matches
				// the one the tick shows afterwards.
				remainTimeMin = Mathf.CeilToInt (remainTimeSec / 60f);

				_imgTitle1Icon.sprite = _spTime;
				_txtTitle2.text = LocalizationManager.Get ("LOC_SHOP_OPENNOW");
				_txtTitle3.text = TournamentController.GetOpenNowGemCost (remainTimeMin).ToString ();
				_imgTitle3Icon.gameObject.SetActive (true);

				_txtTitle2.color = new Color (1, 1, 1);
				_txtTitle3.color = new Color (1, 1, 1);

			} else if (boxStatus.nextPickTime <= TimeManager.instance.serverStampMilliseconds) {
				//可以领取
				_rtfAccelerateRoot.gameObject.SetActive (false);
				_imgBg.sprite = _spGreenBtn;
				_txtTitle1.gameObject.SetActive (false);
				_txtTitle2.gameObject.SetActive (false);
				_txtTitle3.gameObject.SetActive (false);
				_txtOpen.gameObject.SetActive (true);
			}
		}

	}

	private long _nextAdLeftTime = -1L;

	/// <summary>
	/// Returns true only when the speedUpBattleBoxVideo ad is ready and tutorial 11 is completed.
	/// An ad that is not ready is logged with the ad system's denied reason. A ready ad held back
	/// only by the tutorial is logged with the TUTORIAL_ELEVEN_NOT_FINISHED logic reason.
	/// </summary>
	public bool IsBattleAdAvailable ()
	{
		AdvertisementCheckStatus status;
		bool available = AdvertisementManager.instance.IsAdReady ("speedUpBattleBoxVideo", out status);

		_nextAdLeftTime = status.nextAvailableLeftTime;

		bool isTutorialElevenFinished = TutorialProgressRecorder.IsTutorialCompleted (11);

		//AnalyticsLogger log
		if (!available) {
			//deniedReason
			AnalyticsLogger.instance.LogAdsDenied (AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId ("speedUpBattleBoxVideo"), AnalyticsLogger.GetAdsDeniedReason(status.deniedReason), AnalyticsLogger.AdsDeniedLogicReason.NA);
		} else {

			
			//logicReason
			AnalyticsLogger.AdsDeniedLogicReason logicReason = AnalyticsLogger.AdsDeniedLogicReason.NA;
			if (!isTutorialElevenFinished) {
				logicReason = AnalyticsLogger.AdsDeniedLogicReason.TUTORIAL_ELEVEN_NOT_FINISHED;
			}
			if (logicReason != AnalyticsLogger.AdsDeniedLogicReason.NA) {
				AnalyticsLogger.instance.LogAdsDenied (AnalyticsLogger.AddType.VIDEO, AnalyticsLogger.GetAdsContexId ("speedUpBattleBoxVideo"), AnalyticsLogger.AdsDeniedReason.NA, logicReason);
			}
		}



		Debugger.Log (string.Format ("<color=green>IsAdReady = {0}, DeniedReason = {1}, isTutorialElevenFinished = {2}</color>", available, status.deniedReason.ToString (), isTutorialElevenFinished));
		return available && isTutorialElevenFinished;
	}

	/// <summary>
	/// Clicks are ignored when no handler is attached or the slot is empty; otherwise the handler
	/// gets the slot ID and the current status.
	/// </summary>
	private void OnClickBox ()
	{
		if (onClickArenaBox != null) {
			if (_boxStatus == null || _boxStatus.boxIndex == -1) {
				return;
			}
			onClickArenaBox (curSlotID, boxStatus);
		}
	}

	private void OnClickAccelerate ()
	{
		if (onClickAcclerate != null) {
			onClickAcclerate (curSlotID);
		}
	}

	/// <summary>
	/// Assigning the status runs the boxStatus setter, which rebuilds the cell for the new slot.
	/// </summary>
	public void SetSlotInfo (int index, ArenaBoxEarnBoxStatusInfo status)
	{
		curSlotID = index;
		boxStatus = status;
	}

	/// <summary>
	/// Raises the timer by 3600 seconds, then tweens it back down to its previous value over 1.5
	/// seconds: with 600 s left, it shows 4200 counting down to 600. A loading block covers input
	/// until the tween completes.
	/// </summary>
	public void AnimateTimer ()
	{
		LoadingManager.instance.ShowBlock ();
		int timeTo = remainTimeSec;
		remainTimeSec = remainTimeSec + 1 * 3600;
		Debugger.Log ("to = " + timeTo);
		LeanTween.value (gameObject, remainTimeSec, timeTo, 1.5f).setOnUpdate ((float currentTime) => {
			remainTimeSec = (int)currentTime;
			_txtTitle1.text = TimeManager.instance.CDFormatStr (remainTimeSec);
		}
		).setOnComplete (() => {
			LoadingManager.instance.HideBlock ();
		});
	}

	/// <summary>
	/// This listener is enabled only when no ad is available, so a tap on the button shows this
	/// hint instead of starting an ad.
	/// </summary>
	private void OnClickWatchVideo (object sender, UnityEngine.EventSystems.PointerEventData data)
	{
		GlobalUIHint.instance.ShowTextHint (LocalizationManager.Get ("LOC_ADS_DISABLE_WITHOUT_TIME"), 1f, 1, GlobalUIHint.EHintTextPos.CENTER, 0.3f, 0.5f, false);
	}



	/// <summary>
	/// Hides the content while an animation plays; OnAnimationFinish shows the content again and
	/// rebuilds it with InitLayout, which needs a non-null boxStatus.
	/// </summary>
	public void OnAnimationStart ()
	{

		_rtfRoot.gameObject.SetActive (false);
		_imgBg.sprite = _spAbleBtn;
		_txtEmptySlot.gameObject.SetActive (false);
	}

	public void OnAnimationFinish ()
	{
		_rtfRoot.gameObject.SetActive (true);
		_txtEmptySlot.gameObject.SetActive (false);
		InitLayout (boxStatus);
	}

}
