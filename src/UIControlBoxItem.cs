/*
 * Shop tile for one ShopItem. Init fills title, icon, arena and price, and for a nonzero
 * promotionRate switches to a promotion display and may start a countdown that Update ticks down
 * each frame. The buy button opens a DialogBuyBox for the item and, when a UISceneShop was given,
 * links its purchase-finished event to that scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControlBoxItem : MonoBehaviour
{
	[SerializeField]
	private Text _txtTitle;

	[SerializeField]
	private Image _imgIcon;

	[SerializeField]
	private List<GameObject> _imgIconList;

	[SerializeField]
	private Text _txtArena;

	[SerializeField]
	private Text _txtCost;

	[SerializeField]
	private Button _buyBtn;

	[SerializeField]
	private GameObject _goCD;

	[SerializeField]
	private Text _txtCD;

	[SerializeField]
	private GameObject _goPrompt;

	[SerializeField]
	private Text _txtOldCost;

	[SerializeField]
	private Image _imgLine;

	[SerializeField]
	private GameObject _goMore;

	[SerializeField]
	private Text _txtMore;

	[SerializeField]
	private GameObject _goOff;

	[SerializeField]
	private Text _txtOff;

	public ShopItem _itemData;

	private UISceneShop _uiSceneShop;

	private double _remainingSeconds;

	private bool _isCooldown;

	private string _dialogBuyBoxPath = "DialogBuyBox";

	private void Awake()
	{
		_buyBtn.onClick.AddListener(OnBuyClick);
	}

	/// <summary>
	/// Counts down by frame time; the label shows truncated whole seconds, so 3.7 left displays as
	/// 3, and counting stops once it reaches zero or below.
	/// </summary>
	private void Update()
	{
		if (_isCooldown)
		{
			_remainingSeconds -= Time.deltaTime;
			_txtCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_remainingSeconds);
			if (_remainingSeconds <= 0.0)
			{
				_isCooldown = false;
				OnCooldownComplete();
			}
		}
	}

	public void Init(ShopItem itemData, UISceneShop uiSceneShop = null)
	{
		_itemData = itemData;
		_uiSceneShop = uiSceneShop;
		_txtTitle.text = itemData.name;
		// order is 1-based: order 1 activates index 0; an order below 1 or past the list end
		// throws.
		_imgIconList[_itemData.order - 1].SetActive(true);
		int arena = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
		_txtArena.text = LocalizationManager.Get("LOC_ARENA") + " " + arena;
		// n0 rounds and groups digits by the current culture, e.g. 1500 becomes 1,500 under en-US;
		// UpdateActivity later overwrites it without grouping.
		_txtCost.text = string.Format("{0:n0}", itemData.costNum);
		if (_itemData.promotionRate != 0f)
		{
			UpdateActivity();
		}
	}

	private void UpdateActivity()
	{
		_remainingSeconds = TimeManager.instance.RemainingSeconds(_itemData.dtEnd);
		if (_remainingSeconds > 0.0)
		{
			_isCooldown = true;
		}
		// The countdown label shows only for timed items when no UISceneShop was passed.
		if (_itemData.isShowTimer && _uiSceneShop == null)
		{
			_goCD.SetActive(true);
		}
		_goPrompt.SetActive(true);
		_txtOldCost.text = _itemData.oldCostNum.ToString();
		_txtCost.text = _itemData.costNum.ToString();
		_txtCost.color = Color.yellow;
		// Init calls this only for a nonzero rate, so this branch covers negative rates: -0.25
		// gives 25% inserted into the localized label.
		if (!(_itemData.promotionRate > 0f))
		{
			_goMore.SetActive(false);
			_goOff.SetActive(true);
			string txtOffNum = LocalizationManager.Get("LOC_PROMOTION_LOWPRICELABEL");
			string txtOffDo = Mathf.Abs(_itemData.promotionRate * 100f) + "%";
			_txtOff.text = string.Format(txtOffNum, txtOffDo);
		}
	}

	public void OnBuyClick()
	{
		AudioManager.Instance.PlaySFX("SFX_Button", 1f, false);
		DialogBuyBox dialogBuyBox = (DialogBuyBox)MonoSingleton<UIManager>.instance.Open(_dialogBuyBoxPath, null);
		dialogBuyBox.Init(_itemData);
		if (_uiSceneShop != null)
		{
			// Without a UISceneShop no handler is attached, so purchase completion is not reported
			// anywhere from here.
			dialogBuyBox.OnPurchaseShopItemFinish += _uiSceneShop.OnPurchseFinish;
		}
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BUY_BOX;
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.EScreenType.DIALOG_BUY_BOX, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA, null, false, null, null);
	}

	private void OnCooldownComplete()
	{
	}
}
