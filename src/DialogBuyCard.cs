/*
 * Shows a buy dialog for a character or power card whose price rises per copy, read from a price
 * list starting at a given index. Init sets the price state and fills either the character view,
 * with an instantiated model, or the power view. Single buys are only added up locally against an
 * estimated gold balance, and RefreshDialog moves the price along. One combined purchase is sent
 * when the stock runs out, on Cancel, or through Buy All. RequestBuy forwards the
 * OnPurchaseShopItemFinish handlers to PurchaseManager and closes the dialog, and RefreshCardInfo
 * can later move the price index on and re-run Init after a successful purchase.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DialogBuyCard : UIBase
{
    /// <summary>
    /// Handlers on this event are copied onto PurchaseManager's event when RequestBuy sends;
    /// handlers added later are not forwarded.
    /// </summary>
    public event Callback<bool, string, ShopItem, List<ItemInfo>> OnPurchaseShopItemFinish;

    private const string CHARACTER_SPRITE_SET = "CharacterSmallIcon";

    [SerializeField]
    private Image _bgDialog;
    [SerializeField]
    private UIControlDobbleStar _dobbleStar;
    [SerializeField]
    private Text _txtLevelInTitle;
    [SerializeField]
    private Text _txtDobbleName;
    [SerializeField]
    private Text _txtPowerName;
    [SerializeField, Header("Top:")]
    private Image _imgDobble;
    [SerializeField]
    private Image _imgPower;
    [SerializeField]
    private GameObject _dobbleContainer;
    [SerializeField]
    private UIControlLevelUpBar _levelBar;
    [SerializeField]
    private GameObject _goDobbleLevel;
    [SerializeField]
    private Text _txtLevel;
    [SerializeField]
    private Image _LevelUpPrompt;
    [SerializeField]
    private GameObject _goDobbleCards;
    [SerializeField]
    private GameObject _goPowerCards;
    [SerializeField]
    private GameObject _goLightEff;

    [SerializeField, Header("Bottom:")]
    private Text _stockNum;
    [SerializeField]
    private Button _btnBuy;
    [SerializeField]
    private Text _buyText;
    [SerializeField]
    private Text _costNum;

    [SerializeField]
    private Button _btnBuyAll;
    [SerializeField]
    private Text _buyAllText;
    [SerializeField]
    private Text _costAllNum;

    [SerializeField]
    private Button _btnCancel;

    private DobbleCharacterProperty _currentDobbleProperty;
    private DobbleSkillProperty _currentSkillProperty;
    private DobbleSkillProperty _nextSkillProperty;
    private DobblePowerProperty _currentPowerProperty;
    private GameObject _currDobbleCharacter;

    private SpriteSet _characterSpriteSet;
    private SpriteSet _powerSpriteSet;
    private bool isEnoughCard;

    private ShopCardItem _shopCardData;
    private ShopItem _shopItemData;
    private int _onePrice;
    private int _allPrice;

    /// <summary>
    /// _currentPriceIndex is the position in _priceList of the next copy's price as of the last
    /// Init. Buy All sums the list from there.
    /// </summary>
    private int _currentPriceIndex;
    private List<int> _priceList;

    /// <summary>
    /// Running totals of copies and gold for single buys not yet sent to PurchaseManager; Init
    /// resets both to zero.
    /// </summary>
    private int _accumulateCardNum;
    private int _accumulatePriceNum;
    /// <summary>
    /// A local estimate of gold after the added-up single buys. Single-buy affordability is checked
    /// against it because nothing is sent until the batch ends.
    /// </summary>
    private int _tempPlayerGold;
    /// <summary>
    /// The owned copy count shown on the level bar, raised locally with each single buy, next to
    /// the copies needed for the next level.
    /// </summary>
    private int _localCardNum;
    private int _levelupCardNum;
    private readonly string NOACTIVITE = "???";

    private void Awake()
    {
        _characterSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(CHARACTER_SPRITE_SET);
        _powerSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("PowerIcon");

        _btnBuy.onClick.AddListener(OnBtnBuyOneClick);
        _btnBuyAll.onClick.AddListener(OnBtnBuyAllClick);
        _btnCancel.onClick.AddListener(OnBtnCancelClick);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void OnEscape()
    {
        OnBtnCancelClick();
    }

    public void Init(ShopCardItem shopCardData, int onePrice, int currentPriceIndex, List<int> priceList, DobbleCharacterProperty dobbleProperty = null, DobblePowerProperty powerProperty = null)
    {
        _shopCardData = shopCardData;
        _onePrice = onePrice;
        _currentPriceIndex = currentPriceIndex;
        _priceList = priceList;
        _tempPlayerGold = UserProfile.current.gameInfo.gold;
        _accumulateCardNum = 0;
        _accumulatePriceNum = 0;

        _allPrice = 0;
        // Buy All costs the sum of the rest of the list: prices {100, 200, 300, 400} from index 1
        // give 200+300+400 = 900.
        for (int i = _currentPriceIndex; i < _priceList.Count; i++)
        {
            _allPrice += priceList[i];
        }
        // The request item uses the sale id as id and the card id as stableid; costNum and num are
        // filled only when a purchase is sent.
        _shopItemData = new ShopItem();
        _shopItemData.id = shopCardData.cardSaleID;
        _shopItemData.stableid = shopCardData.cardID;
        _shopItemData.itemType = shopCardData.cardType;
        // The property argument for the chosen branch is dereferenced, so it must be non-null for
        // that card type; the other one may stay null.
        if (shopCardData.cardType == ShopItem.EItemType.DOBBLECARD)
            UpdateDobbleInfo(dobbleProperty);
        else
            UpdatePowerInfo(powerProperty);

        _stockNum.text = string.Format(LocalizationManager.Get("LOC_SHOP_INSTOCK"), shopCardData.leftPurchaseCount);
        _buyText.text = LocalizationManager.Get("LOC_SHOP_BUYCARD_1");
        _costNum.text = string.Format("{0:n0}", onePrice);
        _costNum.color = (UserProfile.current.gameInfo.gold >= onePrice) ? Color.white : Color.red;

        _buyAllText.text = string.Format(LocalizationManager.Get("LOC_SHOP_BUYCARD_2"), shopCardData.leftPurchaseCount);
        _costAllNum.text = string.Format("{0:n0}", _allPrice);
        _costAllNum.color = (UserProfile.current.gameInfo.gold >= _allPrice) ? Color.white : Color.red;
    }

    private void UpdateDobbleInfo(DobbleCharacterProperty characterProperty)
    {
        Vector3 tempVector3 = Vector3.zero;
        _currentDobbleProperty = characterProperty;
        _goDobbleCards.SetActive(true);
        _goPowerCards.SetActive(false);
        Sprite bg = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(characterProperty.loadingBG);
        _bgDialog.sprite = bg;
        _txtLevelInTitle.text = "LV" + characterProperty.level.ToString();
        _txtDobbleName.text = LocalizationManager.Get(characterProperty.name);
        _imgDobble.gameObject.SetActive(false);
        _imgPower.gameObject.SetActive(false);
        _dobbleContainer.gameObject.SetActive(true);
        // Destroys the model from a previous Init, so re-initialising after a purchase does not
        // stack models in the container.
        if (_currDobbleCharacter != null)
        {
            Destroy(_currDobbleCharacter);
        }
        GameObject tmpObj = MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(characterProperty.artAsset);
        _currDobbleCharacter = Instantiate(tmpObj);
        _currDobbleCharacter.transform.SetParent(_dobbleContainer.transform);
        _currDobbleCharacter.transform.localPosition = Vector3.zero;
        tempVector3.x = 1;
        tempVector3.y = 1;
        // Forces unit x and y scale but keeps the sign of the prefab's z scale, so a mirrored
        // model stays mirrored; Mathf.Sign gives 1 for zero.
        tempVector3.z = Mathf.Sign(_currDobbleCharacter.transform.localScale.z);
        _currDobbleCharacter.transform.localScale = tempVector3;
        DobbleModelControl modelControl = _currDobbleCharacter.GetComponentInChildren<DobbleModelControl>();
        // Puts the model on the "BottomCard" sorting layer only when it has a DobbleModelControl.
        if (modelControl != null)
            modelControl.ChangeSortingLayer("BottomCard");

        InventoryItem cardInventoryItem = MonoSingleton<DobbleDataManager>.instance.GetDobbleCardInventory(characterProperty.id);
        var skillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
        // A missing inventory entry counts as zero owned copies.
        int dobbleCount = (cardInventoryItem == null ? 0 : cardInventoryItem.count);
        _levelBar.InitBar(dobbleCount, skillProperty.levelUpCard);
        _localCardNum = dobbleCount;
        _levelupCardNum = skillProperty.levelUpCard;
        // The level bar appears only below level 10. The level-up prompt shows once owned copies
        // reach the cards needed, for example 12 owned with 10 needed.
        if (characterProperty.level < 10)
        {
            _goDobbleLevel.SetActive(true);
            _LevelUpPrompt.gameObject.SetActive(dobbleCount >= skillProperty.levelUpCard);
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }
        _txtLevel.text = characterProperty.level.ToString();
        _dobbleStar.SetStarNum(skillProperty.dobbleStar);
        _currentSkillProperty = MonoSingleton<DobbleDataManager>.instance.GetSkillProperty(characterProperty.powerUpID, characterProperty.level);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS;
    }

    private void UpdatePowerInfo(DobblePowerProperty powerProperty)
    {
        _currentPowerProperty = powerProperty;
        _goDobbleCards.SetActive(false);
        _goPowerCards.SetActive(true);

        // Power skill data is keyed by power-up id and level; the inventory lookup below uses the
        // skill's characterID.
        Skill_ID_Level skillKey = new Skill_ID_Level(powerProperty.powerUpID, powerProperty.level);
        DobbleSkillProperty skillProperty;
        MonoSingleton<DobbleDataManager>.instance.dobblePowerUpDictionary.TryGetValue(skillKey, out skillProperty);
        _currentSkillProperty = skillProperty;
        Sprite bg = MonoSingleton<ResourceManager>.instance.GetAsset<Sprite>(powerProperty.loadingBG);
        _bgDialog.sprite = bg;
        _txtLevelInTitle.text = "LV" + skillProperty.level.ToString();
        _txtDobbleName.gameObject.SetActive(false);
        _txtPowerName.gameObject.SetActive(true);
        _txtPowerName.text = LocalizationManager.Get(skillProperty.name);
        _dobbleStar.gameObject.SetActive(false);
        _dobbleContainer.gameObject.SetActive(false);
        _imgDobble.gameObject.SetActive(false);
        _imgPower.gameObject.SetActive(true);
        _imgPower.sprite = _powerSpriteSet[skillProperty.icon];

        InventoryItem powerInventoryItem = MonoSingleton<DobbleDataManager>.instance.GetPowerCardInventory(skillProperty.characterID);
        int powerCount = (powerInventoryItem == null ? 0 : powerInventoryItem.count);
        _levelBar.InitBar(powerCount, skillProperty.levelUpCard);
        _localCardNum = powerCount;
        _levelupCardNum = skillProperty.levelUpCard;
        if (skillProperty.level < 10)
        {
            _goDobbleLevel.SetActive(true);
            _LevelUpPrompt.gameObject.SetActive(powerCount >= skillProperty.levelUpCard);
        }
        else
        {
            _goDobbleLevel.SetActive(false);
            _LevelUpPrompt.gameObject.SetActive(false);
        }
        _txtLevel.text = skillProperty.level.ToString();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS;
    }

    private void RefreshDialog()
    {
        // Order matters: the old _onePrice is taken off before the price moves on. With prices
        // {100,200,300,400}, start index 1 and one added buy, the estimate drops by 200,
        // currentIndex becomes 2, the next price is 300 and the remaining total is 300+400 = 700.
        _tempPlayerGold -= _onePrice;
        int currentIndex = _currentPriceIndex + _accumulateCardNum;
        _onePrice = _priceList[currentIndex];
        int allPriceTemp = 0;
        for (int i = currentIndex; i < _priceList.Count; i++)
        {
            allPriceTemp += _priceList[i];
        }

        _levelBar.InitBar(_localCardNum, _levelupCardNum);
        // The stock shown is Init's leftPurchaseCount minus the copies bought in this batch.
        _stockNum.text = string.Format(LocalizationManager.Get("LOC_SHOP_INSTOCK"), _shopCardData.leftPurchaseCount - _accumulateCardNum);
        _buyText.text = LocalizationManager.Get("LOC_SHOP_BUYCARD_1");
        _costNum.text = string.Format("{0:n0}", _onePrice);
        _costNum.color = (_tempPlayerGold >= _onePrice) ? Color.white : Color.red;

        _buyAllText.text = string.Format(LocalizationManager.Get("LOC_SHOP_BUYCARD_2"), _shopCardData.leftPurchaseCount - _accumulateCardNum);
        _costAllNum.text = string.Format("{0:n0}", allPriceTemp);
        _costAllNum.color = (_tempPlayerGold >= allPriceTemp) ? Color.white : Color.red;
    }

    private void OnBtnBuyOneClick()
    {
        // Affordability uses the local estimate, not the profile, so earlier unsent buys count
        // against it.
        if (_tempPlayerGold >= _onePrice)
        {
            _localCardNum++;
            _accumulateCardNum++;
            _accumulatePriceNum += _onePrice;
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_SHOP_GETCARD"), 1), 1f, 1);
            // When the batch reaches the stock, the whole batch is sent instead of refreshing, so
            // RefreshDialog does not run for the last copy.
            if (_shopCardData.leftPurchaseCount == _accumulateCardNum)
            {
                _shopItemData.costNum = _accumulatePriceNum;
                _shopItemData.num = _accumulateCardNum;
                RequestBuy();
            }
            else
            {
                AudioManager.Instance.PlaySFX("SFX_Button", 1);
                RefreshDialog();
            }
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGOLD"), 1f, 1);
        }
    }

    private void OnBtnBuyAllClick()
    {
        // Uses _allPrice and leftPurchaseCount as set by the last Init. The success hint shows
        // only when the profile's gold covers the cost; RequestBuy repeats the check and shows the
        // shortage hint otherwise.
        _shopItemData.costNum = _allPrice;
        _shopItemData.num = _shopCardData.leftPurchaseCount;
        if (UserProfile.current.gameInfo.gold >= _shopItemData.costNum)
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(string.Format(LocalizationManager.Get("LOC_SHOP_GETCARD"), _shopCardData.leftPurchaseCount), 1f, 1);
        }
        RequestBuy();
    }

    private void RequestBuy()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        // Checks the real profile gold. When it falls short, the added-up batch stays and the
        // dialog stays open.
        if (UserProfile.current.gameInfo.gold >= _shopItemData.costNum)
        {
            // Forwards this dialog's current handlers to PurchaseManager, then closes through
            // BackToShop without waiting for the result.
            MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish += OnPurchaseShopItemFinish;
            MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_shopItemData, null);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
            BackToShop();
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGOLD"), 1f, 1);
        }
    }

    /// <summary>
    /// Handles a finished purchase. On success it moves the price index on by the number of copies
    /// bought, for example index 1 plus 2 copies gives index 3. If prices remain, it re-runs Init
    /// at the new price, which resets the batch and reads the gold again.
    /// </summary>
    public void RefreshCardInfo(bool success, string message, ShopItem item, List<ItemInfo> items)
    {
        if (success)
        {
            _currentPriceIndex += item.num;
            if (_currentPriceIndex != _priceList.Count)
            {
                _onePrice = _priceList[_currentPriceIndex];
                Init(_shopCardData, _onePrice, _currentPriceIndex, _priceList, _currentDobbleProperty, _currentPowerProperty);
            }
        }
    }

    private void OnBtnCancelClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1);
        // Leaving with unsent single buys sends them as one purchase first; RequestBuy closes the
        // dialog only if the gold covers them.
        if (_accumulateCardNum > 0)
        {
            _shopItemData.costNum = _accumulatePriceNum;
            _shopItemData.num = _accumulateCardNum;
            RequestBuy();
        }
        else
        BackToShop();
    }

    private void BackToShop()
    {
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
        // The close is logged from the details screen that matches the card type.
        if (_shopCardData.cardType == ShopItem.EItemType.DOBBLECARD)
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_DOBBLE_DETAILS,
                                                                AnalyticsLogger.EScreenType.SHOP,
                                                                AnalyticsLogger.ENavActionType.CLOSE_DIALOG,
                                                                AnalyticsLogger.EScreenContextType.NA);
        else
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_POWER_DETAILS,
                                                                AnalyticsLogger.EScreenType.SHOP,
                                                                AnalyticsLogger.ENavActionType.CLOSE_DIALOG,
                                                                AnalyticsLogger.EScreenContextType.NA);
    }
}
