/*
 * Shows one gem pack with its amount and price, and, while a promotion runs, either a bonus-amount
 * label or a discount label with the old price. Init fills the base view and marks the item active
 * if its end time is still ahead. UpdatePriceByIAPData then sets the store price and, for an
 * active item, calls UpdateActivity. UpdateActivity sets the remaining seconds that Update counts
 * down and that OnClick reads to decide whether the purchase counts as a sale.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlGemItem : MonoBehaviour
{
    [SerializeField]
    private Text _txtTitle;

    [SerializeField]
    private Image _imgIcon;

    [SerializeField]
    private Text _txtNum;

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
    private GameObject _goOldCost;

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

    private SpriteSet _gemIconSpriteSet;

    private double _remainingSeconds;

    private bool _isCooldown;

    private void Awake()
    {
        _buyBtn.onClick.AddListener(OnClick);
        // The sprite set is loaded once per object and kept persistent, so Init can index icons by
        // name.
        _gemIconSpriteSet = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("ShopSpriteSet", persistent: true, warningIfError: true);
    }

    private void Update()
    {
        if (_isCooldown)
        {
            _remainingSeconds -= Time.deltaTime;
            // The remaining time is cut to whole seconds for display. When it reaches zero, the
            // countdown stops and the prompt and timer are hidden.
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
        _txtTitle.gameObject.transform.localPosition = new Vector3(0f, 190f, 0f);
        _txtTitle.text = itemData.name;
        _imgIcon.sprite = _gemIconSpriteSet[itemData.icon];
        _txtNum.text = $"{itemData.num:n0}";
        _txtCost.text = itemData.costNum.ToString();
        // This writes the active flag onto the shared item data, so later readers of the item see
        // it too.
        _itemData.isActivity = TimeManager.instance.RemainingSeconds(_itemData.dtEnd) > 0.0;
    }

    public void UpdatePriceByIAPData(string localizedPrice)
    {
        Debugger.Log("_itemData.isActivity = " + _itemData.isActivity);
        if (_itemData.isActivity)
        {
            _txtOldCost.text = localizedPrice;
            string value = GameConfig.GetValue<string>("shop_sale_gem_id_tag");
            Debugger.Log("======shop_sale_gem_id_tag = " + value);
            // The product id depends on the promotion: a bonus offer (rate above 0) uses the plain
            // stable id, while any other rate adds the configured tag. For example, a rate of -0.2
            // looks up the stable id plus the tag.
            string promotID = ((!(_itemData.promotionRate > 0f)) ? (_itemData.stableid + value) : _itemData.stableid);
            // With no promotion the store price is shown as is. Otherwise the price comes from the
            // promotional product, and the store price stays as the old cost.
            if (_itemData.promotionRate == 0f)
            {
                _txtCost.text = localizedPrice;
            }
            else
            {
                string newGemPriceByID = GetNewGemPriceByID(promotID);
                _txtCost.text = newGemPriceByID;
            }
            UpdateActivity();
        }
        else
        {
            _txtCost.text = localizedPrice;
        }
    }

    private string GetNewGemPriceByID(string promotID)
    {
        Debugger.Log("======GetNewGemPriceByID promotionID = " + promotID);
        string text = string.Empty;
        // Scans every product in the static store controller. If several ids match, the last match
        // wins, and an empty string is returned when none match.
        foreach (UnityEngine.Purchasing.Product item in IAPManager.m_StoreController.products.all)
        {
            Debugger.Log("product.definition.id = " + item.definition.id);
            if (item.definition.id == promotID)
            {
                text = item.metadata.localizedPriceString;
                Debugger.Log("======localizedPriceString = " + text);
            }
        }
        Debugger.Log("======newPrice = " + text);
        return text;
    }

    private void UpdateActivity()
    {
        _remainingSeconds = TimeManager.instance.RemainingSeconds(_itemData.dtEnd);
        _goPrompt.SetActive(value: true);
        // The sign of the rate picks the layout. Above 0 shows extra gems, for example 0.5 gives
        // "50%" and an amount of "1,000+500". Exactly 0 shows the plain amount. Below 0 shows a
        // discount, for example -0.3 gives "30%" with a yellow price and the old cost.
        if (_itemData.promotionRate > 0f)
        {
            _goMore.SetActive(value: true);
            _goOff.SetActive(value: false);
            string arg = LocalizationManager.Get("LOC_PROMOTION_MORENUMBER");
            string arg2 = Mathf.Abs(_itemData.promotionRate * 100f) + "%";
            _txtMore.text = string.Format(arg, arg2);
            _goOldCost.SetActive(value: false);
            _txtCost.color = Color.white;
            _txtNum.text = $"{_itemData.num:n0}" + "+" + $"{_itemData.promotionNum:n0}";
        }
        else if (_itemData.promotionRate == 0f)
        {
            _goMore.SetActive(value: false);
            _goOff.SetActive(value: false);
            _goOldCost.SetActive(value: false);
            _txtCost.color = Color.white;
            _txtNum.text = $"{_itemData.num:n0}";
        }
        else
        {
            _goMore.SetActive(value: false);
            _goOff.SetActive(value: true);
            string arg3 = LocalizationManager.Get("LOC_PROMOTION_LOWPRICELABEL");
            string arg4 = Mathf.Abs(_itemData.promotionRate * 100f) + "%";
            _txtOff.text = string.Format(arg3, arg4);
            _goOldCost.SetActive(value: true);
            _txtCost.color = Color.yellow;
        }
    }

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        bool isSaled = false;
        string saleActivityID = "0";
        // _remainingSeconds is set only by UpdateActivity. An item that never had an active
        // promotion therefore buys with no sale and activity id "0".
        if (_remainingSeconds > 0.0)
        {
            isSaled = true;
            saleActivityID = MonoSingleton<ShopDataManager>.instance._currentGemActivityItem.id;
        }
        MonoSingleton<IAPManager>.instance.BuyProductID(_itemData.id, isSaled, saleActivityID);
    }

    private void OnCooldownComplete()
    {
        _goPrompt.SetActive(value: false);
        _goCD.SetActive(value: false);
    }
}
