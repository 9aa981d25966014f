/*
 * Builds and drives a promotional pack offer panel. InitSpecialPanel fills the title, discount
 * badge, item list, countdown and prices from a ShopPackData and its ShopActivityItem, then picks
 * a cost bar by cost type. The countdown is kept in _remainingSeconds, which Update counts down
 * each frame and OnApplicationFocus recomputes from the stored end time. When the buy button is
 * clicked, a dollar pack goes to IAPManager, and a gold or gem pack is checked against the
 * player's balance before it goes to PurchaseManager. After a buy attempt or when the countdown
 * ends, OnClickCloseBtn is raised so the owner can close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;

public class UIPanelSpecialPrompt : MonoBehaviour
{
    const string _shopSpriteSetPath = "ShopSpriteSet";
    const string _bannerSpriteSetPath = "PVPThemeBanner";

    [SerializeField]
    Text _txtTitle;
    [SerializeField]
    Text _txtDesc;
    [SerializeField]
    Image _titleBg;

    [SerializeField]
    Image _contentBg;

    [SerializeField]
    Image _flagBg;

    [SerializeField]
    Text _txtFlag;

    [SerializeField]
    Image _imgLight;

    [SerializeField]
    GameObject _goMore;

    [SerializeField]
    GameObject _goOff;

    [SerializeField]
    Text _txtMore;

    [SerializeField]
    Text _txtOff;

    [SerializeField]
    RectTransform _rectContainer;

    [SerializeField]
    GameObject _itemPrefab;

    [SerializeField]
    Text _txtOldCost;

    [SerializeField]
    Image _offLine;

    [SerializeField]
    Text _txtNowCost;

    [SerializeField]
    Image _costIcon;

    [SerializeField]
    Button _btnBuy;

    [SerializeField]
    UIControlCD promptCD;

    [SerializeField]
    bool isDialog;


    private ShopPackData _packData;
    private SpriteSet _shopSpriteSet;
    private SpriteSet _spThemeBanner;
    private bool _isCooldown;
    /// <summary>
    /// Seconds left until the activity ends. It is positive only while the offer is counting down,
    /// and OnClickBuy reads it to decide whether to send the activity id.
    /// </summary>
    private double _remainingSeconds;

    /// <summary>
    /// End time of the activity, kept so the remaining time can be recomputed after the application
    /// regains focus.
    /// </summary>
    private System.DateTime _dtEnd;

    /// <summary>
    /// Purchase request built in InitSpecialPanel; the buy path reads its costType and costNum.
    /// </summary>
    private ShopItem _shopItemData;

    public event Callback<bool,string,ShopItem,List<ItemInfo>> OnPurchaseShopItemFinish;
    public Callback OnClickCloseBtn;

    void Awake()
    {
        // Loads both sprite sets once on creation so that InitSpecialPanel can index them by key.
        _shopSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(_shopSpriteSetPath);
        _spThemeBanner = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(_bannerSpriteSetPath);
       
        _btnBuy.onClick.AddListener(OnClickBuy);
    }

    void Update()
    {
        // For dialog use, the panel height is reapplied every frame, with a taller layout while
        // the countdown is running.
        if(isDialog)
        {
            RectTransform rt = GetComponent<RectTransform>();
            if (_isCooldown)
            {
                rt.sizeDelta = new Vector2(rt.sizeDelta.x,850);
            }
            else
            {
                rt.sizeDelta = new Vector2(rt.sizeDelta.x,780);
            }
        }

        if (_isCooldown)
        {
            // Counts down by frame time, so the value drifts from wall-clock time until
            // OnApplicationFocus resets it from _dtEnd.
            _remainingSeconds -= Time.deltaTime;
            if(_remainingSeconds <= 0)
            {
                _isCooldown = false;
            }
        }
    }
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // Resyncs the countdown with the real end time when focus returns.
            _remainingSeconds = TimeManager.instance.RemainingSeconds(_dtEnd);
        }
    }


    /// <summary>
    /// Must be called after Awake, because the theme banner set is loaded only there. The shop
    /// sprite set is reloaded here if it is still missing. Each call adds a new set of item views
    /// to the container and subscribes to the cooldown event again.
    /// </summary>
    public void InitSpecialPanel(ShopPackData packData,ShopActivityItem activityData)
    {
        if (_shopSpriteSet == null)
        {
            _shopSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>(_shopSpriteSetPath);
        }
        _shopItemData = new ShopItem();
        _shopItemData.id = packData.packId;
        _shopItemData.ActivityId = packData.id;
        _shopItemData.itemType = ShopItem.EItemType.PACKER;
        _shopItemData.costType = packData.costType;
        _shopItemData.costNum = packData.costNum;
        _shopItemData.shopId = MonoSingleton<ShopDataManager>.instance.ShopIDPrompt;
        _packData = packData;

        _txtTitle.text = LocalizationManager.Get(activityData.titleLOC);
        _txtDesc.text = LocalizationManager.Get(activityData.descLOC);
        // The one title background key checked here keeps the default sprite with its own offsets;
        // any other key is looked up in the theme banner set.
        if (packData.titleBg != "resulepage_win_flag")
        {
          
            _titleBg.sprite = _spThemeBanner[packData.titleBg];
            _titleBg.gameObject.transform.localPosition = new Vector3(0, 15, 0);
            _txtTitle.transform.localPosition = new Vector3(0, 26, 0);
        }
        else
        {
            _titleBg.gameObject.transform.localPosition = new Vector3(0, -30, 0);
            _txtTitle.transform.localPosition = new Vector3(0, 46, 0);
        }
        Debug.Log(_shopSpriteSet);
        Debug.Log("----------------");
        _flagBg.sprite = _shopSpriteSet["shop_flag_sale"];
        Debug.Log("============");
        _txtFlag.text = LocalizationManager.Get(packData.tagLoc);
        // The badge has three forms. An xValue with an "x" is shown as given in the "more" badge.
        // A positive multiplier is shown as a percent "more" value. Anything else shows the "off"
        // badge. For example, a multiplier of 0.5 becomes "50%".
        if (packData.xValue.Contains("x"))
        {
            _goMore.SetActive(true);
            _goOff.SetActive(false);
            string str = LocalizationManager.Get("LOC_PROMOTION_VALUE");
            _txtMore.text = string.Format(str,packData.xValue);
        }
        else if (packData.multiplier > 0)
        {
            _goMore.SetActive(true);
             _goOff.SetActive(false);
            string tpl1 = LocalizationManager.Get("LOC_PROMOTION_MORENUMBER");
            string str = Mathf.Abs(packData.multiplier * 100).ToString() + "%";
            _txtMore.text = string.Format(tpl1, str);
        }
        else
        {
            _goMore.SetActive(false);
            _goOff.SetActive(true);
            string tpl1 = LocalizationManager.Get("LOC_PROMOTION_LOWPRICELABEL");
            string str = Mathf.Abs(packData.multiplier * 100).ToString() + "%";
            _txtOff.text = string.Format(tpl1, str);
        }

        // An empty key or the default orange key keeps the current content background and light.
        // Any other key hides the light and swaps in that sprite.
        if (packData.contentBg != string.Empty && packData.contentBg != "shop_btn_orange_bg")
        {
            _imgLight.gameObject.SetActive(false);
            _contentBg.sprite = _shopSpriteSet[packData.contentBg];
        }
        // The ending time string is parsed with the current culture's date format.
        System.DateTime endTime = System.Convert.ToDateTime(activityData.endingTime);
      
        _dtEnd = endTime;

		_remainingSeconds = TimeManager.instance.RemainingSeconds(endTime);
        // Cooldown is enabled only when the end time is still in the future.
        if (_remainingSeconds > 0)
        {
            _isCooldown = true;
        }
        promptCD.InitCoolDown(_remainingSeconds,false);
        promptCD.gameObject.SetActive(activityData.isShowTimer);
        promptCD.OnCooldownComplete += OnCooldownComplete;
        var item = packData.itemList;
        // One item view is created for each pack item and parented without keeping world position,
        // so the container's layout places it.
        for (int i = 0; i < item.Count;i++ )
        {
            UIControlSpecialItem uiItem = Instantiate(_itemPrefab).GetComponent<UIControlSpecialItem>();
            uiItem.InitItem(item[i],_shopSpriteSet);
            uiItem.GetComponent<RectTransform>().SetParent(_rectContainer,false);
        }
        switch(packData.costType)
        {
            case ShopItem.ECostType.DOLLAR:
                _costIcon.gameObject.SetActive(false);
                InitDollarCostBar();
                break;
            case ShopItem.ECostType.GEM:
                _costIcon.gameObject.SetActive(true);
                InitInnerCostBar();
                _costIcon.sprite = _shopSpriteSet["common_icon_diamond"];
                break;
            case ShopItem.ECostType.GOLD:
                _costIcon.gameObject.SetActive(true);
                InitInnerCostBar();
                _costIcon.sprite = _shopSpriteSet["common_icon_monery"];
                break;
        }

        // The strike line across the old price is sized to the text's glyph width plus 5 units.
        float width = CalculateCostTextWidth(_txtOldCost)+5.0f;
        _offLine.rectTransform.sizeDelta = new Vector2(width, _offLine.rectTransform.sizeDelta.y);

    }

    /// <summary>
    /// Shows "$0" until a store product whose id matches packId is found. Then it shows the store's
    /// localized price string and keeps the numeric price in t for the old-price calculation.
    /// </summary>
    void InitDollarCostBar()
    {
        _txtNowCost.text = "$0";
        float t = 0.0f;
        var localizedPrice = IAPManager.m_StoreController.products.all;
        foreach (var product in localizedPrice)
        {
            if (product.definition.id == _packData.packId)
            {
                Debugger.Log(string.Format("product.metadata.localizedPriceString : {0}, localizedPrice : {1}, localizedTitle {2}, localizedDescription {3}, isoCurrencyCode {4}",
                    product.metadata.localizedPriceString,
                    product.metadata.localizedPrice,
                    product.metadata.localizedTitle,
                    product.metadata.localizedDescription,
                    product.metadata.isoCurrencyCode));
                _txtNowCost.text = product.metadata.localizedPriceString;
                t = System.Convert.ToSingle(product.metadata.localizedPrice);
                break;
            }
        }
        // The old price is derived as price / (1 - |multiplier|) and rounded up. With a price of 8
        // and a multiplier of 0.2, that gives 8 / 0.8 = 10. Packs whose xValue has an "x" hide the
        // old price and its strike line instead.
        if (!_packData.xValue.Contains("x"))
        {
            string tmp = _txtNowCost.text;
            if(tmp.Length > 0)
            {
                if(char.IsDigit(tmp, 0))
                {
                    float oldCost = t / (1-Mathf.Abs(_packData.multiplier));           
                    
                    _txtOldCost.text = Mathf.CeilToInt(oldCost).ToString();
                }
                else
                {
                    // When the price string starts with a symbol, that prefix is recovered by
                    // removing the length of the two-decimal number. For example, "$4.99" (5
                    // characters) minus "4.99" (4) leaves "$". With a multiplier of 0.2, the old
                    // price becomes 4.99 / 0.8 = 6.2375, which rounds up to "$7".
                    int len = _txtNowCost.text.Length - t.ToString("0.00").Length;
                    if (len < 0)
                    {
                        len = 0;
                    }
                    string oldPriceFh = _txtNowCost.text.Substring(0,len);

                    float oldCost = t / (1-Mathf.Abs(_packData.multiplier));           
                    
                    _txtOldCost.text = oldPriceFh + Mathf.CeilToInt(oldCost).ToString();
                }
            } 
        }
        else
        {
            _txtOldCost.gameObject.SetActive(false);
            _offLine.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Gold and gem packs show costNum directly and use the same old-price formula. The currency
    /// icon is then moved to sit right after the measured width of the current price text.
    /// </summary>
    void InitInnerCostBar()
    {
        float t = _packData.costNum;
        _txtNowCost.text = t.ToString();
        float oldCost = t / (1-Mathf.Abs(_packData.multiplier));
        
        _txtOldCost.text = Mathf.CeilToInt(oldCost).ToString();

        float txtWidth = CalculateCostTextWidth(_txtNowCost);
        float iconPosX = _txtNowCost.transform.localPosition.x + txtWidth;
        _costIcon.gameObject.transform.localPosition = new Vector3(iconPosX,_costIcon.gameObject.transform.localPosition.y,0);
    }

    void OnClickBuy()
    {                
        AudioManager.Instance.PlaySFX("SFX_Button");
        // While the countdown is running, the purchase carries the activity id and a reset flag;
        // otherwise it sends "0" and false.
        bool isResetCD = false;
        string remainingID = "0";
        if (_remainingSeconds > 0)
        {
            isResetCD = true;
            remainingID = _packData.id;
        }
        string purchaseId = _packData.packId;


        bool needPlaySound = true;
        // Purchase sounds are suppressed when a UISceneShop exists in the scene.
        UISceneShop _uiSceneShop = (UISceneShop)FindObjectOfType(typeof(UISceneShop));

        if (_uiSceneShop != null)
        {
            needPlaySound = false;
        }
        else
        {
            needPlaySound = true;
        }

        if(_shopItemData.costType == ShopItem.ECostType.DOLLAR)
        {
            MonoSingleton<IAPManager>.instance.BuyProductID(purchaseId, isResetCD, remainingID,needPlaySound,_packData);
        }
        else
        {
            PurchasePackerInner();
        }
        // The close callback runs right after the purchase is started or refused, without waiting
        // for its result.
        if (OnClickCloseBtn != null)
        {
            OnClickCloseBtn();
        }
    }

    void PurchasePackerInner()
    {
        // The balance check uses the cost captured in _shopItemData. If the balance is too low, a
        // localized hint is shown and no purchase is made.
        if(_shopItemData.costType == ShopItem.ECostType.GOLD)
        {
            if(UserProfile.current.gameInfo.gold >= _shopItemData.costNum)
            {
                MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_shopItemData,_packData);
            }
            else
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGOLD"));
            }
        }
        else if(_shopItemData.costType == ShopItem.ECostType.GEM)
        {
            if (UserProfile.current.gameInfo.gem >= _shopItemData.costNum)
            {
                MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_shopItemData,_packData);
            }
            else
            {
                MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"));
            }
        }
        
    }

    void OnCooldownComplete()
    {
        if (OnClickCloseBtn != null)
        {
            OnClickCloseBtn();
        }
        // Unsubscribes so a later cooldown completion does not call this handler again.
        promptCD.OnCooldownComplete -= OnCooldownComplete;
    }
 

    float CalculateCostTextWidth(Text targetText)
    {
        Font ft = targetText.font;
        // Characters must be in the font texture before GetCharacterInfo returns valid metrics.
        // Width is the sum of each glyph's advance at the text's font size in normal style, and
        // rich text and layout are ignored.
        ft.RequestCharactersInTexture(targetText.text, targetText.fontSize, FontStyle.Normal);
        CharacterInfo characterInfo;

        float width = 0f;
        for (int i = 0; i < targetText.text.Length; i++)
        {

            ft.GetCharacterInfo(targetText.text[i], out characterInfo, targetText.fontSize);
            width += characterInfo.advance;
        }

        return width;

    }
}
