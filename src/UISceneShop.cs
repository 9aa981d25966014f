/*
 * Runs a scrollable shop screen built from ShopDataManager lists: special pack panels at the top,
 * a card-sale strip, then box, gem, gold and energy rows, each instantiated from a Resources
 * prefab into its own container. OnEnable clears the containers and rebuilds the layout, while a
 * coroutine fetches card and box data from the server and then rebuilds the card strip and sets up
 * the free-box ad button. Generation arms countdown timers that Update advances each frame; when a
 * box, gem or gold timer runs out the whole shop is rebuilt, and when the free-box timer runs out
 * the data is fetched again. RemoveAllGO clears _canUpdate and _cardReady, and they are set again
 * once content and cards exist; the scroll helpers wait on both flags before they tween the
 * content. Purchase and free-box callbacks refresh the affected parts and send analytics events.
 */
using System.Collections;
using System.Collections.Generic;
using Dobble.Net;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UISceneShop : UIBase
{
	[SerializeField]
	private RectTransform _scrollContent;

	[SerializeField]
	[Header("Special")]
	private GameObject _goSpecialPart;

	[SerializeField]
	private RectTransform _specialContainer;

	[SerializeField]
	private RectTransform _specialBG;

	[SerializeField]
	[Header("DobblePowerCard")]
	private GameObject _goCardContainer;

	[SerializeField]
	private Transform _cardContainer;

	[SerializeField]
	private UIControlCD cardCD;

	/// <summary>
	/// Kept as a GameObject rather than a Transform, so it is passed straight to RemoveAllChild.
	/// </summary>
	[SerializeField]
	private GameObject energyContainer;

	[Header("CommonItem")]
	[SerializeField]
	private GameObject _goItemContainer;

	[SerializeField]
	private Transform _boxContainer;

	[SerializeField]
	private Transform _gemContainer;

	[SerializeField]
	private Transform _goldContainer;

	[Header("ROPE")]
	[SerializeField]
	private GameObject _goLeftBoxLargeRope;

	[SerializeField]
	private GameObject _goRightBoxLargeRope;

	[Header("CD")]
	[SerializeField]
	private GameObject _goBoxCD;

	[SerializeField]
	private GameObject _goGemCD;

	[SerializeField]
	private GameObject _goGoldCD;

	[SerializeField]
	private Text _txtBoxCD;

	[SerializeField]
	private Text _txtGemCD;

	[SerializeField]
	private Text _txtGoldCD;

	[Header("FreeBox")]
	[SerializeField]
	private Button _btnFreeBoxEnable;

	[SerializeField]
	private GameObject _goFreeBoxVFX;

	[SerializeField]
	private Button _btnFreeBoxDisable;

	[SerializeField]
	private Text _txtFreeBoxDesc;

	[SerializeField]
	private Text _txtFreeBoxCD;

	[SerializeField]
	private Text _txtADNotAvailable;

	/// <summary>
	/// Box icons that show how many free boxes are left: both are active for 2, only _goBox2 for 1.
	/// </summary>
	[SerializeField]
	private GameObject _goBox1;

	[SerializeField]
	private GameObject _goBox2;

	[SerializeField]
	private Text _boxNotificateNum;

	[SerializeField]
	private Button _btnBack;

	/// <summary>
	/// Set by outside callers; OnDisable reads it once, resets it, and re-activates whichever of
	/// the two info dialogs is assigned.
	/// </summary>
	public bool _isFromDialogCardInfo;

	public GameObject _dobbleCardInfo;

	public GameObject _powerCardInfo;

	public GameObject _dialogBuyCard;

	/// <summary>
	/// Each remaining-seconds value pairs with the flag below it; Update reduces the value only
	/// while its flag is set and clears the flag once the value reaches zero or less.
	/// </summary>
	private double _boxRemainingSeconds;

	private bool _isBoxCooldown;

	private double _gemRemainingSeconds;

	private bool _isGemCooldown;

	private double _goldRemainingSeconds;

	private bool _isGoldCooldown;

	private double _freeBoxRemainingSeconds;

	private bool _isFreeBoxCooldown;

	/// <summary>
	/// Cleared by RemoveAllGO and set at the end of GenerateShopContent, so the countdowns pause
	/// while the containers are being rebuilt.
	/// </summary>
	private bool _canUpdate;

	/// <summary>
	/// Cleared by RemoveAllGO and set by RefreshCards; the scroll coroutines wait until this and
	/// _canUpdate are both true.
	/// </summary>
	private bool _cardReady;

	private bool _isShowFreeBoxVFX;

	/// <summary>
	/// Resource names passed to Resources.Load; the load is repeated for each item instantiated.
	/// </summary>
	private string _specialPrefab = "UIPanelSpecialPrompt";

	private string _cardItemPrefab = "UIControlCardSale";

	private string _boxItemPrefab = "UIControlBoxItem";

	private string _gemItemPrefab = "UIControlGemItem";

	private string _goldItemPrefab = "UIControlGoldItem";

	/// <summary>
	/// Layout heights in canvas units. With packs, the card strip sits below a block of
	/// _specialBaseHeight + (count − 1) × _specialDeltaHeight.
	/// </summary>
	private int _specialBaseHeight = 850;

	private int _specialDeltaHeight = 850;

	private int _specialBGBaseHeight = 830;

	/// <summary>
	/// Not a constant: GenerateShopCard sets it to 0 when no cards are on sale and back to 800 when
	/// cards return.
	/// </summary>
	private int _cardBaseHeight = 800;

	private int energyHeight = 720;

	private int _contentBaseH = 2980;

	private List<ShopItem> shopItems = new List<ShopItem>();

	/// <summary>
	/// Box and gold rows are keyed by their order value, and gem and energy rows by item id; the id
	/// matches the IAP product id used to look up prices. A duplicate key replaces the earlier
	/// entry.
	/// </summary>
	private Dictionary<int, UIControlBoxItem> _dicBoxItems = new Dictionary<int, UIControlBoxItem>();

	private Dictionary<string, UIControlGemItem> _dicGemItems = new Dictionary<string, UIControlGemItem>();

	private Dictionary<int, UIControlGoldItem> _dicGoldItems = new Dictionary<int, UIControlGoldItem>();

	private Dictionary<string, UIControlEnergyItem> _dicEnergyItems = new Dictionary<string, UIControlEnergyItem>();

	private List<GameObject> _packGOList = new List<GameObject>();

	private void Awake()
	{
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.GemList);
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.GoldList);
		shopItems.AddRange(MonoSingleton<ShopDataManager>.instance.BoxList);
	}

	private void Start()
	{
		Debugger.Log("UISceneShop::Start");
		// Listeners are added in Start, which runs once, rather than in OnEnable, which runs on
		// every show and would stack duplicate handlers.
		_btnBack.onClick.AddListener(OnClickBack);
		_btnFreeBoxEnable.onClick.AddListener(OnClickFreeBox);
	}

	private void OnApplicationPause(bool isPause)
	{
		// On pause, the analytics sleep timer starts and TimeManager's initialized flag is
		// cleared; on resume, only the analytics sleep end is recorded.
		if (isPause)
		{
			Debugger.Log("isPause = true");
			MonoSingleton<AnalyticsLogger>.instance.SleepBeginSeconds();
			TimeManager.instance.initialized = false;
		}
		else
		{
			Debugger.Log("isPause = false");
			MonoSingleton<AnalyticsLogger>.instance.SleepEndSeconds();
		}
	}

	private void OnApplicationFocus(bool isFocus)
	{
	}

	protected override void OnEnable()
	{
		// Order matters here: the data coroutine starts first, the old content is cleared, and
		// then the layout is rebuilt from the data ShopDataManager already holds.
		base.OnEnable();
		MonoSingleton<GlobalUIHint>.instance.HideCurTextHint();
		// The card strip and free-box button are filled only after this request finishes, not by
		// the rebuild below.
		StartCoroutine(RetrieveShopData());
		Debugger.Log("UISceneShop::OnEnable");
		MonoSingleton<IAPManager>.instance.RemovePackFromShop();
		// Cleared first because OnEnable runs on every show, so rows from the previous visit would
		// otherwise sit beside the new ones.
		RemoveAllGO();
		GenerateShopContent();
		_isShowFreeBoxVFX = true;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Debugger.Log("UISceneShop::OnDisable");
		// Reopens only when this screen was entered from a card info dialog; the flag is reset so
		// that a later close does not reopen the dialogs.
		if (_isFromDialogCardInfo)
		{
			_isFromDialogCardInfo = false;
			if (_dobbleCardInfo != null)
			{
				_dobbleCardInfo.SetActive(true);
			}
			if (_powerCardInfo != null)
			{
				_powerCardInfo.SetActive(true);
			}
		}
	}

	protected override void OnEscape()
	{
		// The device back key behaves exactly like the back button, including the PlayerPrefs
		// reset and the analytics events.
		OnClickBack();
	}

	public override void Open(object userData)
	{
		base.Open(userData);
		// Opens the fixed player-info bar with the shop and marks the shop as the top screen for
		// analytics.
		MonoSingleton<UIManager>.instance.Open("UIFixedPlayerInfo");
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
	}

	public override void Close()
	{
		base.Close();
	}

	public override void Resume()
	{
		base.Resume();
		// Marks the shop as the top screen again when it returns to the front.
		MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
	}

	private void Update()
	{
		// Skips every countdown while the content is being rebuilt, because RemoveAllGO has
		// cleared this flag.
		if (!_canUpdate)
		{
			return;
		}
		if (_isBoxCooldown)
		{
			// Time.deltaTime is subtracted from a double, and the cast to int truncates: 59.7 s
			// left shows as 59.
			_boxRemainingSeconds -= Time.deltaTime;
			_txtBoxCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_boxRemainingSeconds);
			if (_boxRemainingSeconds <= 0.0)
			{
				_isBoxCooldown = false;
				// The flag is cleared before the rebuild, so the rebuild can arm the timer again
				// if the new first box entry still has time left.
				OnBoxCooldownComplete();
			}
		}
		if (_isGemCooldown)
		{
			_gemRemainingSeconds -= Time.deltaTime;
			_txtGemCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_gemRemainingSeconds);
			if (_gemRemainingSeconds <= 0.0)
			{
				_isGemCooldown = false;
				OnGemCooldownComplete();
			}
		}
		if (_isGoldCooldown)
		{
			_goldRemainingSeconds -= Time.deltaTime;
			_txtGoldCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_goldRemainingSeconds);
			if (_goldRemainingSeconds <= 0.0)
			{
				_isGoldCooldown = false;
				OnGoldCooldownComplete();
			}
		}
		if (_isFreeBoxCooldown)
		{
			_freeBoxRemainingSeconds -= Time.deltaTime;
			// The free-box countdown uses CDFormatStr, not the CooldownNumFormatToTime used by the
			// other three timers.
			_txtFreeBoxCD.text = TimeManager.instance.CDFormatStr((int)_freeBoxRemainingSeconds);
			if (_freeBoxRemainingSeconds <= 0.0)
			{
				_isFreeBoxCooldown = false;
				// When the timer ends, the shop data is fetched again, which in turn runs
				// InitFreeBox and updates the button.
				StartCoroutine(RetrieveShopData());
			}
		}
	}

	private IEnumerator RetrieveShopData()
	{
		// The loading overlay stays up for the whole server request.
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		yield return MonoSingleton<ShopDataManager>.instance.RetrieveCardAndBoxInShop(false);
		MonoSingleton<LoadingManager>.instance.HideLoading();
		// RefreshCards may rebuild the whole layout when card availability changes, so it runs
		// before InitFreeBox sets the free-box controls.
		RefreshCards();
		InitFreeBox();
	}

	public void GenerateShopContent()
	{
		int count = MonoSingleton<ShopDataManager>.instance.PackDisplayList.Count;
		Debugger.Log("packNum = " + count);
		// Both conditions must hold for the pack section; with packs but no initialized IAP, the
		// plain layout is used.
		if (count > 0 && MonoSingleton<IAPManager>.instance.IsInitialized())
		{
			_goLeftBoxLargeRope.SetActive(false);
			_goRightBoxLargeRope.SetActive(false);
			_goSpecialPart.SetActive(true);
			// Example with 2 packs: specialHeight = 850 + 1 × 850 = 1700, the card strip goes to y
			// = −1700, the item block to −1700 − 800 = −2500, and the content height becomes 2980
			// + 1700 + 800 + 720 = 6200.
			float specialHeight = _specialBaseHeight + (count - 1) * _specialDeltaHeight;
			_goCardContainer.transform.localPosition = new Vector3(_goCardContainer.transform.localPosition.x, 0f - specialHeight, 0f);
			_goItemContainer.transform.localPosition = new Vector3(_goItemContainer.transform.localPosition.x, 0f - specialHeight - (float)_cardBaseHeight, 0f);
			float contentHeight = _contentBaseH + specialHeight + (float)_cardBaseHeight + (float)energyHeight;
			_scrollContent.sizeDelta = new Vector2(_scrollContent.sizeDelta.x, contentHeight);
			float specialContainerHeight = count * _specialDeltaHeight;
			_specialContainer.sizeDelta = new Vector2(_specialContainer.sizeDelta.x, specialContainerHeight);
			for (int i = 0; i < count; i++)
			{
				GameObject prefab = Resources.Load<GameObject>(_specialPrefab);
				GameObject panelGO = Object.Instantiate(prefab);
				_packGOList.Add(panelGO);
				UIPanelSpecialPrompt panel = panelGO.GetComponent<UIPanelSpecialPrompt>();
				// The list is read in reverse. With 2 packs, i = 0 takes PackDisplayList[1] and i
				// = 1 takes PackDisplayList[0].
				ShopPackData pack = MonoSingleton<ShopDataManager>.instance.PackDisplayList[count - 1 - i];
				// activity stays at its default value when the pack id has no entry in
				// ShopActivityDic, and it is passed on unchanged.
				MonoSingleton<ShopDataManager>.instance.ShopActivityDic.TryGetValue(pack.id, out var activity);
				panel.InitSpecialPanel(pack, activity);
				panel.GetComponent<RectTransform>().SetParent(_specialContainer.transform, false);
				// With 2 packs, i = 0 is placed at y = −850 and i = 1 at y = 0, so
				// PackDisplayList[0] ends up at y = 0 within the container.
				panelGO.transform.localPosition = new Vector3(0f, -_specialDeltaHeight * (count - 1) + i * _specialDeltaHeight, 0f);
			}
		}
		else
		{
			// Plain layout: the card strip is at 0 and the items at −800, with content height 2980
			// + 800 + 720 = 4500, or 3700 when _cardBaseHeight has been set to 0.
			_goLeftBoxLargeRope.SetActive(true);
			_goRightBoxLargeRope.SetActive(true);
			_goSpecialPart.SetActive(false);
			_goCardContainer.transform.localPosition = new Vector3(_goCardContainer.transform.localPosition.x, 0f, 0f);
			_goItemContainer.transform.localPosition = new Vector3(_goItemContainer.transform.localPosition.x, -_cardBaseHeight, 0f);
			float contentHeight = _contentBaseH + _cardBaseHeight + energyHeight;
			_scrollContent.sizeDelta = new Vector2(_scrollContent.sizeDelta.x, contentHeight);
		}
		if (MonoSingleton<ShopDataManager>.instance.BoxDisplayList.Count > 0)
		{
			foreach (ShopItem box in MonoSingleton<ShopDataManager>.instance.BoxDisplayList)
			{
				GameObject boxPrefab = Resources.Load<GameObject>(_boxItemPrefab);
				UIControlBoxItem boxItem = Object.Instantiate(boxPrefab).GetComponent<UIControlBoxItem>();
				boxItem.Init(box, this);
				boxItem.GetComponent<RectTransform>().SetParent(_boxContainer, false);
				// Keyed by the item's order after Init, so regenerating overwrites the entries
				// from the previous pass instead of adding to them.
				_dicBoxItems[boxItem._itemData.order] = boxItem;
			}
			// Only the first display entry's dtEnd drives the shared box countdown; a time of zero
			// or less leaves the timer unarmed.
			double boxRemaining = TimeManager.instance.RemainingSeconds(MonoSingleton<ShopDataManager>.instance.BoxDisplayList[0].dtEnd);
			if (boxRemaining > 0.0)
			{
				_boxRemainingSeconds = boxRemaining;
				_isBoxCooldown = true;
				_goBoxCD.SetActive(true);
			}
		}
		GenerateShopGem();
		if (MonoSingleton<ShopDataManager>.instance.GoldDisplayList.Count > 0)
		{
			foreach (ShopItem gold in MonoSingleton<ShopDataManager>.instance.GoldDisplayList)
			{
				GameObject goldPrefab = Resources.Load<GameObject>(_goldItemPrefab);
				UIControlGoldItem goldItem = Object.Instantiate(goldPrefab).GetComponent<UIControlGoldItem>();
				goldItem.Init(gold, this);
				goldItem.GetComponent<RectTransform>().SetParent(_goldContainer, false);
				_dicGoldItems[goldItem._itemData.order] = goldItem;
			}
			double goldRemaining = TimeManager.instance.RemainingSeconds(MonoSingleton<ShopDataManager>.instance.GoldDisplayList[0].dtEnd);
			if (goldRemaining > 0.0)
			{
				_goldRemainingSeconds = goldRemaining;
				_isGoldCooldown = true;
				_goGoldCD.SetActive(true);
			}
		}
		GenerateShopEnergy();
		// Set last so that Update and the scroll coroutines only run after every container has
		// been filled.
		_canUpdate = true;
	}

	private void GenerateShopGem()
	{
		if (MonoSingleton<ShopDataManager>.instance.GemDisplayList.Count > 0)
		{
			foreach (ShopItem gem in MonoSingleton<ShopDataManager>.instance.GemDisplayList)
			{
				GameObject prefab = Resources.Load<GameObject>(_gemItemPrefab);
				UIControlGemItem gemItem = Object.Instantiate(prefab).GetComponent<UIControlGemItem>();
				gemItem.Init(gem, this);
				gemItem.GetComponent<RectTransform>().SetParent(_gemContainer, false);
				// Keyed by gem.id so that the IAP loop below can match store products by
				// definition id.
				_dicGemItems[gem.id] = gemItem;
			}
			double remaining = TimeManager.instance.RemainingSeconds(MonoSingleton<ShopDataManager>.instance.GemDisplayList[0].dtEnd);
			if (remaining > 0.0)
			{
				_gemRemainingSeconds = remaining;
				_isGemCooldown = true;
				_goGemCD.SetActive(true);
			}
		}
		// Without an initialized store, the rows keep the price text that Init gave them.
		if (!MonoSingleton<IAPManager>.instance.IsInitialized())
		{
			return;
		}
		Debugger.Log("UpdatePriceByIAPData Begin");
		// Every store product is checked, and only products whose id has a gem row get the store's
		// localized price string.
		foreach (Product product in IAPManager.m_StoreController.products.all)
		{
			if (_dicGemItems.TryGetValue(product.definition.id, out var priceItem))
			{
				priceItem.UpdatePriceByIAPData(product.metadata.localizedPriceString);
			}
		}
	}

	private void GenerateShopCard()
	{
		// An empty list hides the strip and rebuilds the layout with no card height; a non-empty
		// list fills _cardContainer and arms the card countdown.
		List<ShopCardItem> listAvailableCard = MonoSingleton<ShopDataManager>.instance.shopCardBoxData.listAvailableCard;
		if (listAvailableCard.Count > 0)
		{
			// Showing a hidden strip changes the layout height, so the rest of the shop is rebuilt
			// with _cardBaseHeight set back to 800 before the cards are added.
			if (!_goCardContainer.activeSelf)
			{
				_goCardContainer.SetActive(true);
				_cardBaseHeight = 800;
				RemoveAllGO();
				GenerateShopContent();
			}
			for (int i = 0; i < listAvailableCard.Count; i++)
			{
				ShopCardItem itemData = listAvailableCard[i];
				GameObject prefab = Resources.Load<GameObject>(_cardItemPrefab);
				UIControlCardSale cardSale = Object.Instantiate(prefab).GetComponent<UIControlCardSale>();
				// Slot keys are "card1", "card2", and so on by position; CheckCardIsNew reads
				// them, and OnClickBack resets the first three.
				string cardIndex = "card" + (i + 1);
				cardSale.Init(itemData, this, cardIndex, CheckCardIsNew(cardIndex));
				cardSale.GetComponent<RectTransform>().SetParent(_cardContainer, false);
			}
			// The countdown is armed only while the card sale's dtEnd is still ahead; the handler
			// added here is removed again at the start of the next RefreshCards.
			double remaining = TimeManager.instance.RemainingSeconds(MonoSingleton<ShopDataManager>.instance.shopCardBoxData.dtEnd);
			if (remaining > 0.0)
			{
				cardCD.InitCoolDown(remaining, isHour: true);
				cardCD.OnCooldownComplete += OnCardCooldownComplete;
			}
		}
		else
		{
			// This branch rebuilds the whole shop each time it runs with an empty list, not only
			// when the strip changes from shown to hidden.
			_goCardContainer.SetActive(false);
			_cardBaseHeight = 0;
			RemoveAllGO();
			GenerateShopContent();
		}
	}

	private void GenerateShopEnergy()
	{
		if (MonoSingleton<ShopDataManager>.instance.EnergyList.Count > 0)
		{
			foreach (ShopItem itemData in MonoSingleton<ShopDataManager>.instance.EnergyList)
			{
				// Loaded by a literal name rather than a prefab field.
				GameObject prefab = Resources.Load("UIControlEnergyItem") as GameObject;
				UIControlEnergyItem energyItem = Object.Instantiate(prefab).GetComponent<UIControlEnergyItem>();
				energyItem.Init(itemData, false);
				energyItem.GetComponent<RectTransform>().SetParent(energyContainer.transform, false);
				_dicEnergyItems[itemData.id] = energyItem;
			}
		}
		if (!MonoSingleton<IAPManager>.instance.IsInitialized())
		{
			return;
		}
		// Same price pass as for gems, but through UpdateIapPrice on the energy rows.
		foreach (Product product in IAPManager.m_StoreController.products.all)
		{
			if (_dicEnergyItems.TryGetValue(product.definition.id, out var priceItem))
			{
				priceItem.UpdateIapPrice(product.metadata.localizedPriceString);
			}
		}
	}

	/// <summary>
	/// Returns true only when the slot key exists and holds 1; a missing key or any other value
	/// counts as not new.
	/// </summary>
	private bool CheckCardIsNew(string cardIndex)
	{
		bool result = false;
		if (PlayerPrefs.HasKey(cardIndex))
		{
			result = ((PlayerPrefs.GetInt(cardIndex) == 1) ? true : false);
		}
		return result;
	}

	private int GetCurrentChapterID()
	{
		int result = -1;
		List<List<BattleData>> chapterList = PVEDataManager.instance.chapterList;
		for (int i = 0; i < chapterList.Count; i++)
		{
			List<BattleData> chapter = chapterList[i];
			if (chapter == null || chapter.Count == 0)
			{
				continue;
			}
			int missionId = chapter[0].missionId;
			PVEProgressInfo progressInfo = null;
			if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out progressInfo))
			{
				if (progressInfo.locked)
				{
					break;
				}
				result = i + 1;
			}
		}
		return result;
	}

	private bool IsAllLevelComplete(int currentChapterID, List<List<BattleData>> chapterList)
	{
		if (currentChapterID == chapterList.Count)
		{
			List<BattleData> lastChapter = chapterList[chapterList.Count - 1];
			int missionId = lastChapter[lastChapter.Count - 1].missionId;
			PVEProgressInfo progressInfo = null;
			if (UserProfile.current.gameInfo.pveProgressInfos.TryGetValue(missionId, out progressInfo))
			{
				if (progressInfo.starRecord > 0)
				{
					return true;
				}
				return false;
			}
			Debug.LogError("NoT get progressInfo");
			return false;
		}
		return false;
	}

	private void InitFreeBox()
	{
		// With ads available, the button and icons follow freeBoxAvailableNum; without ads, the
		// disabled button shows either a countdown to the next ad or a not-available message.
		bool isAdAvailable = MonoSingleton<ShopDataManager>.instance.IsFreeBoxAdAvailable();
		if (isAdAvailable)
		{
			GetShopDataResult shopCardBoxData = MonoSingleton<ShopDataManager>.instance.shopCardBoxData;
			// Enables the Button component again after OnClickFreeBox disabled it.
			_btnFreeBoxEnable.enabled = true;
			switch (shopCardBoxData.freeBoxAvailableNum)
			{
			// Values other than 2, 1 or 0 only log, which leaves the button and icons as they
			// were.
			case 2:
				_btnFreeBoxDisable.gameObject.SetActive(false);
				_btnFreeBoxEnable.gameObject.SetActive(true);
				_goBox1.SetActive(true);
				_goBox2.SetActive(true);
				_boxNotificateNum.text = shopCardBoxData.freeBoxAvailableNum.ToString();
				break;
			case 1:
				_btnFreeBoxDisable.gameObject.SetActive(false);
				_btnFreeBoxEnable.gameObject.SetActive(true);
				_goBox1.SetActive(false);
				_goBox2.SetActive(true);
				_boxNotificateNum.text = shopCardBoxData.freeBoxAvailableNum.ToString();
				break;
			// No boxes left: the disabled button and countdown text are shown, and the timer
			// starts only if the server reports time remaining.
			case 0:
				_btnFreeBoxDisable.gameObject.SetActive(true);
				_btnFreeBoxEnable.gameObject.SetActive(false);
				RemoveNoUseComponent();
				_txtFreeBoxDesc.gameObject.SetActive(true);
				_txtFreeBoxCD.gameObject.SetActive(true);
				_txtADNotAvailable.gameObject.SetActive(false);
				if (MonoSingleton<ShopDataManager>.instance.shopCardBoxData.freeBoxRemainingSeconds > 0.0)
				{
					_freeBoxRemainingSeconds = MonoSingleton<ShopDataManager>.instance.shopCardBoxData.freeBoxRemainingSeconds;
					_isFreeBoxCooldown = true;
				}
				break;
			default:
				Debugger.Log("No freeBoxAvailableNum data");
				break;
			}
			return;
		}
		Debugger.Log("AD Not available");
		_btnFreeBoxDisable.gameObject.SetActive(true);
		_btnFreeBoxEnable.gameObject.SetActive(false);
		RemoveNoUseComponent();
		// A left time of zero or less shows the not-available text and starts no timer.
		if (MonoSingleton<ShopDataManager>.instance.nextFreeBoxAdLeftTime > 0)
		{
			_freeBoxRemainingSeconds = MonoSingleton<ShopDataManager>.instance.nextFreeBoxAdLeftTime;
			_isFreeBoxCooldown = true;
			_txtFreeBoxDesc.gameObject.SetActive(true);
			_txtFreeBoxCD.gameObject.SetActive(true);
			_txtADNotAvailable.gameObject.SetActive(false);
		}
		else
		{
			_txtFreeBoxDesc.gameObject.SetActive(false);
			_txtFreeBoxCD.gameObject.SetActive(false);
			_txtADNotAvailable.gameObject.SetActive(true);
		}
	}

	private void RemoveNoUseComponent()
	{
	}

	private void OnClickFreeBox()
	{
		AudioManager.Instance.PlaySFX("SFX_Button");
		// Assigned with =, so these replace any callbacks another screen registered on the shared
		// ad manager.
		MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
		MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
		// "freeboxVideo" is the ad placement requested.
		MonoSingleton<AdvertisementManager>.instance.ShowAd("freeboxVideo");
		_btnFreeBoxEnable.enabled = false;
	}

	private void OnShowAdSuccess(string placementId, object customArgs)
	{
		Debugger.Log("OnAdsFinished()");
		// The reward request runs only after the ad completes successfully.
		StartCoroutine(GetFreeBox());
	}

	private void OnShowAdFailed(string placementId, object customArgs)
	{
		Debugger.Log("OnAdsFailed()");
	}

	private IEnumerator GetFreeBox()
	{
		MonoSingleton<LoadingManager>.instance.ShowLoading();
		// Subscribed before the request starts so that the finish event raised during
		// StartOpenFreeBox reaches OpenFreeBoxReward.
		MonoSingleton<PurchaseManager>.instance.onOpenFreeBoxFinish += OpenFreeBoxReward;
		yield return StartCoroutine(MonoSingleton<PurchaseManager>.instance.StartOpenFreeBox());
		MonoSingleton<LoadingManager>.instance.HideLoading();
		// One free box has been used, so the shop badge count is lowered before the button and
		// cards are rebuilt.
		MonoSingleton<ShopDataManager>.instance.shopNotificationNum--;
		InitFreeBox();
		RefreshCards();
	}

	private void OpenFreeBoxReward(MailInfo mailInfo)
	{
		// Unsubscribes first, so each subscription made in GetFreeBox delivers only one reward.
		MonoSingleton<PurchaseManager>.instance.onOpenFreeBoxFinish -= OpenFreeBoxReward;
		UISceneOpenBox openBoxScene = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
		openBoxScene.BoxType = UISceneOpenBox.EBoxType.FreeBoxInShop;
		openBoxScene.Init(mailInfo.attachements, UIControlBox.EBoxType.Free);
		// Built from the account id and the time of day down to milliseconds, and shared by every
		// attachment event below so they group as one drop.
		string usageid = $"free_to_box_{UserProfile.current.account.id}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}{System.DateTime.Now.Millisecond}";
		foreach (ItemInfo attachement in mailInfo.attachements)
		{
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, AnalyticsLogger.EContext.GACHA_SHOP_FREE, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni(attachement.id), isCostHard: false, ItemTypeUtilty.GetItemUni(attachement.id), ItemTypeUtilty.GetItemType(attachement.id).ToString(), attachement.count, usageid);
		}
		MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, AnalyticsLogger.EContext.GACHA_SHOP_FREE, AnalyticsLogger.EGachaSource.SHOP_FREE_BOX);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.EScreenType.OPEN_TREASURE_BOX);
	}

	private void OnClickBack()
	{
		AudioManager.Instance.PlaySFX("SFX_Back");
		// Clears the new-card marks for the first three slots, so CheckCardIsNew returns false for
		// them on the next visit.
		string cardKey1 = "card1";
		string cardKey2 = "card2";
		string cardKey3 = "card3";
		PlayerPrefs.SetInt(cardKey1, 0);
		PlayerPrefs.SetInt(cardKey2, 0);
		PlayerPrefs.SetInt(cardKey3, 0);
		// The badge count is reset to the free boxes still available when ads can be shown, and to
		// 0 otherwise.
		MonoSingleton<ShopDataManager>.instance.shopNotificationNum = (MonoSingleton<ShopDataManager>.instance.IsFreeBoxAdAvailable() ? MonoSingleton<ShopDataManager>.instance.shopCardBoxData.freeBoxAvailableNum : 0);
		MonoSingleton<UIManager>.instance.Close(this);
		Debugger.Log("UIManager.instance.TopScreenType======" + MonoSingleton<UIManager>.instance.TopScreenType);
		MonoSingleton<AnalyticsLogger>.instance.LogShopStopEvent(MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId);
		MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, MonoSingleton<UIManager>.instance.TopScreenType, AnalyticsLogger.ENavActionType.CLICK_BACK);
		// The footer event fires only when one of these four screens is still open underneath the
		// shop.
		if (MonoSingleton<UIManager>.instance.IsOpen("UISceneLevelPage") || MonoSingleton<UIManager>.instance.IsOpen("UISceneCollection") || MonoSingleton<UIManager>.instance.IsOpen("UISceneTournament") || MonoSingleton<UIManager>.instance.IsOpen("UISceneEventDailySolo"))
		{
			EventDispatcher.Instance.DispatchEvent("DisplayDobbleInFooter", 1);
		}
	}

	/// <summary>
	/// Purchase completion handler: it refreshes the player info and removes itself from
	/// PurchaseManager's finish event before checking the result, so one subscription covers one
	/// purchase.
	/// </summary>
	public void OnPurchseFinish(bool success, string message, ShopItem item, List<ItemInfo> items)
	{
		List<string> missionList = new List<string>();
		MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").RefreshPlayerInfo();
		MonoSingleton<LoadingManager>.instance.HideLoading();
		MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish -= OnPurchseFinish;
		if (!success)
		{
			Debug.Log(message);
			// Failed purchases only log the message, and no mission update, analytics or reward
			// screen follows.
			return;
		}
		Debug.Log(message);
		if (items.Count > 0)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append("<color=green> reward:");
			for (int i = 0; i < items.Count; i++)
			{
				stringBuilder.AppendFormat("{0} x {1} ", items[i].id, items[i].count);
			}
			stringBuilder.Append("</color>");
			Debug.Log(stringBuilder.ToString());
		}
		// Gold purchases count toward their mission by item.num, while gem purchases always count
		// as 1.
		switch (item.costType)
		{
		case ShopItem.ECostType.GOLD:
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.make_x_purchase_with_gold, DailyMissonController.ECompareType.None, 0, "-1", item.num, missionList);
			break;
		case ShopItem.ECostType.GEM:
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.make_x_purchase_with_gem, DailyMissonController.ECompareType.None, 0, "-1", 1, missionList);
			break;
		}
		switch (item.itemType)
		{
		case ShopItem.EItemType.BOX:
		{
			string usageid = $"gem_to_box_{UserProfile.current.account.id}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}{System.DateTime.Now.Millisecond}";
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: false, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni("HC"), isCostHard: false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency", item.costNum, usageid);
			AnalyticsLogger.EContext context = AnalyticsLogger.EContext.GACHA_SHOP_GOLD;
			// The item's order is cast to a box type to pick the analytics context; an order that
			// matches none of the three keeps the gold context.
			switch ((UIControlBox.EBoxType)item.order)
			{
			case UIControlBox.EBoxType.Copper:
				context = AnalyticsLogger.EContext.GACHA_SHOP_BRONZE;
				break;
			case UIControlBox.EBoxType.Silver:
				context = AnalyticsLogger.EContext.GACHA_SHOP_SILVER;
				break;
			case UIControlBox.EBoxType.Gold:
				context = AnalyticsLogger.EContext.GACHA_SHOP_GOLD;
				break;
			}
			MonoSingleton<AnalyticsLogger>.instance.LogGachaAction(AnalyticsLogger.EGachaAction.OPEN, string.Empty, context, AnalyticsLogger.EGachaSource.SHOP_PURCHASE);
			if (items.Count > 0)
			{
				foreach (ItemInfo reward in items)
				{
					MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, context, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni(reward.id), isCostHard: false, ItemTypeUtilty.GetItemUni(reward.id), ItemTypeUtilty.GetItemType(reward.id).ToString(), reward.count, usageid);
				}
			}
			// The open-box screen is shown only when the purchase returned rewards, and it
			// receives the box type from the same cast.
			if (items.Count > 0)
			{
				UISceneOpenBox openBoxScene = (UISceneOpenBox)MonoSingleton<UIManager>.instance.Open("UISceneOpenBox");
				openBoxScene.Init(items, (UIControlBox.EBoxType)item.order);
			}
			RefreshCards();
			MonoSingleton<DobbleDataManager>.instance.UpdateDobbleData();
			break;
		}
		case ShopItem.EItemType.GEM:
		{
			string usageid = $"IAP_to_gem_{UserProfile.current.account.id}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}{System.DateTime.Now.Millisecond}";
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: false, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, "realcurrency", isCostHard: false, "realcurrency", "realcurrency", item.costNum, usageid);
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni("HC"), isCostHard: false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency", item.num, usageid);
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGEMS"), item.num));
			break;
		}
		case ShopItem.EItemType.GOLD:
		{
			string usageid = $"gem_to_gold_{UserProfile.current.account.id}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}{System.DateTime.Now.Millisecond}";
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: false, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni("HC"), isCostHard: false, ItemTypeUtilty.GetItemUni("HC"), "hardcurrency", item.costNum, usageid);
			// The gold amount credited and shown is num plus promotionNum; for example, 1000 + 200
			// gives 1200.
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, AnalyticsLogger.EContext.SHOP, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni("SC"), isCostHard: false, ItemTypeUtilty.GetItemUni("SC"), "softcurrency", item.num + item.promotionNum, usageid);
			MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_GETGOLD"), item.num + item.promotionNum));
			break;
		}
		case ShopItem.EItemType.DOBBLECARD:
		case ShopItem.EItemType.POWERCARD:
		{
			RefreshCards();
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.buy_x_cards, DailyMissonController.ECompareType.None, 0, "-1", item.num, missionList);
			// The unlock dialog opens only if the static lists of newly unlocked cards have
			// entries.
			if (UIDialogNewUnlocked.newDobbles.Count > 0 || UIDialogNewUnlocked.newPowers.Count > 0)
			{
				MonoSingleton<UIManager>.instance.Open("UIDialogNewUnlocked");
			}
			string usageid = $"gold_to_card_{UserProfile.current.account.id}_{System.DateTime.Now.Hour}{System.DateTime.Now.Minute}{System.DateTime.Now.Second}{System.DateTime.Now.Millisecond}";
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: false, AnalyticsLogger.EContext.SHOP_CARD_SALE, AnalyticsLogger.EItemFrom.INVENTORY, AnalyticsLogger.EItemTo.GAME, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni("SC"), isCostHard: false, ItemTypeUtilty.GetItemUni("SC"), "softcurrency", item.costNum, usageid);
			string defCategory = ((item.itemType == ShopItem.EItemType.DOBBLECARD) ? "DobbleCard" : "PowerCard");
			MonoSingleton<AnalyticsLogger>.instance.LogGetUseDrop("player", isGet: true, AnalyticsLogger.EContext.SHOP_CARD_SALE, AnalyticsLogger.EItemFrom.SHOP, AnalyticsLogger.EItemTo.INVENTORY, null, MonoSingleton<AnalyticsLogger>.instance.lastShopSessionId, ItemTypeUtilty.GetItemUni(item.stableid), isCostHard: false, ItemTypeUtilty.GetItemUni(item.stableid), defCategory, item.num, usageid);
			break;
		}
		}
		// missionList was passed to every UpdateMission call above and is handed to the task
		// message here.
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(missionList);
		MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
	}

	private void OnCloseUnlockDialog()
	{
		_dialogBuyCard.SetActive(true);
	}

	private void OnCardCooldownComplete()
	{
	}

	private void OnBoxCooldownComplete()
	{
		// Box, gem and gold expiry all rebuild the whole shop rather than only the row that
		// expired.
		RemoveAllGO();
		GenerateShopContent();
	}

	private void OnGemCooldownComplete()
	{
		RemoveAllGO();
		GenerateShopContent();
	}

	private void OnGoldCooldownComplete()
	{
		RemoveAllGO();
		GenerateShopContent();
	}

	public void RefreshCards()
	{
		// Unsubscribes before GenerateShopCard subscribes again, so the handler stays attached at
		// most once.
		cardCD.OnCooldownComplete -= OnCardCooldownComplete;
		RemoveAllChild(_cardContainer.gameObject);
		GenerateShopCard();
		_cardReady = true;
	}

	public void RefreshGems()
	{
		// Refreshes only the gem row; the keys in _dicGemItems are overwritten as the rows are
		// rebuilt.
		RemoveAllChild(_gemContainer.gameObject);
		GenerateShopGem();
	}

	public void RefreshEnergy()
	{
		RemoveAllChild(energyContainer);
		GenerateShopEnergy();
	}

	/// <summary>
	/// _cardContainer is not cleared here; RefreshCards clears it on its own.
	/// </summary>
	public void RemoveAllGO()
	{
		_canUpdate = false;
		_cardReady = false;
		RemoveAllChild(_specialContainer.gameObject);
		RemoveAllChild(_boxContainer.gameObject);
		RemoveAllChild(_gemContainer.gameObject);
		RemoveAllChild(_goldContainer.gameObject);
		RemoveAllChild(energyContainer);
	}

	private void RemoveAllChild(GameObject go)
	{
		// Children are gathered first and then destroyed. Object.Destroy takes effect at the end
		// of the frame, so the old children still count in childCount until then.
		List<GameObject> children = new List<GameObject>();
		for (int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			children.Add(child);
		}
		for (int j = 0; j < children.Count; j++)
		{
			Object.Destroy(children[j]);
		}
	}

	public void ScrollToCardArea()
	{
		// When the card strip is hidden, it falls back to the item block.
		if (_goCardContainer.activeSelf)
		{
			StartCoroutine(ScrollAfterContentReady(isScrollToCard: true));
		}
		else
		{
			ScrollToFreeBoxArea();
		}
	}

	public void ScrollToFreeBoxArea()
	{
		StartCoroutine(ScrollAfterContentReady(isScrollToCard: false));
	}

	private IEnumerator ScrollAfterContentReady(bool isScrollToCard)
	{
		// Polls once per frame until both content and cards are built, so the scroll target is
		// read from the final layout.
		while (!_canUpdate || !_cardReady)
		{
			yield return null;
		}
		float targetY;
		if (isScrollToCard)
		{
			// Uses the container's own y. A strip at −1700 moves the content to 1700.
			targetY = Mathf.Abs(_goCardContainer.transform.localPosition.y);
		}
		else
		{
			targetY = Mathf.Abs(_goItemContainer.transform.localPosition.y);
		}
		// Moves over 0.5 s with easeInOutCirc after a 0.5 s delay.
		LeanTween.moveLocalY(_scrollContent.gameObject, targetY, 0.5f).setEase(LeanTweenType.easeInOutCirc).setDelay(0.5f);
	}

	public void ScrollToGemBoxArea()
	{
		StartCoroutine(ScrollAfterContentReadyForGemAndGold(_gemContainer));
	}

	private IEnumerator ScrollAfterContentReadyForGemAndGold(Transform tf)
	{
		while (!_canUpdate || !_cardReady)
		{
			yield return null;
		}
		RectTransform viewport = _scrollContent.parent.GetComponent<RectTransform>();
		// Largest scroll that keeps the viewport filled: with 6200 of content and a 1920 viewport,
		// this is 4280, and shorter content gives 0.
		float maxOffset = Mathf.Max(0f, Mathf.Abs(_scrollContent.rect.height) - Mathf.Abs(viewport.rect.height));
		// The target is the y of the container's parent plus its grandparent, taken as a positive
		// distance.
		float offset = Mathf.Abs((tf.parent.parent.localPosition + tf.parent.localPosition).y);
		// Clamped so that rows near the bottom never scroll past the end; an offset of 5000
		// becomes 4280 in the example above.
		offset = Mathf.Min(maxOffset, offset);
		LeanTween.moveLocalY(_scrollContent.gameObject, offset, 0.5f).setEase(LeanTweenType.easeInOutCirc).setDelay(0.5f);
	}

	public void ScrollToGoldBoxArea()
	{
		StartCoroutine(ScrollAfterContentReadyForGemAndGold(_goldContainer));
	}
}
