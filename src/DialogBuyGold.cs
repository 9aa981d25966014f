/*
 * Shows a gold pack bought with gems. Init shows the pack's image, title, total gold and cost. Buy
 * checks gems, forwards the OnPurchaseShopItemFinish handlers to PurchaseManager, sends the item,
 * shows loading and closes the dialog. Init must run before Buy, and Cancel or Escape close the
 * dialog and log a return to the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBuyGold : UIBase
{
    [SerializeField]
    private List<GameObject> _imgGOList;

    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _txtGoldNum;
    [SerializeField]
    private Text _txtCostNum;

    [SerializeField]
    private Button _btnBuy;
    [SerializeField]
    private Button _btnCancel;

    private ShopItem _itemData;

    public event Callback<bool, string, ShopItem, List<ItemInfo>> OnPurchaseShopItemFinish;

    // Use this for initialization
    void Start()
    {
        _btnBuy.onClick.AddListener(OnBtnBuyClick);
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

    public void Init(ShopItem goldData)
    {
        // Keeps a reference to the caller's item, so the isActivity value set on Buy shows on that
        // same object.
        _itemData = goldData;
        _txtTitle.text = goldData.name;
        foreach (var imgGO in _imgGOList)
        {
            imgGO.SetActive(false);
        }

        // order is 1-based; an order of 0 or past the list count throws.
        _imgGOList[goldData.order - 1].SetActive(true);
        // The shown amount includes the promotion: num 1000 plus promotionNum 200 shows "1,200" in
        // the localized text.
        _txtGoldNum.text = string.Format(LocalizationManager.Get("LOC_SHOP_GOLDDES"), string.Format("{0:n0}", (goldData.num + goldData.promotionNum)));
        _txtCostNum.text = string.Format("{0:n0}", _itemData.costNum);
        // Red when the profile's gems are below the cost.
        _txtCostNum.color = (UserProfile.current.gameInfo.gem >= _itemData.costNum) ? Color.white : Color.red;
    }

    private void OnBtnBuyClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        if (UserProfile.current.gameInfo.gem >= _itemData.costNum)
        {
            // isActivity is true only while dtEnd is still in the future.
            _itemData.isActivity = TimeManager.instance.RemainingSeconds(_itemData.dtEnd) > 0 ? true : false;
            MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish += OnPurchaseShopItemFinish;
            MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_itemData, null);
            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

            MonoSingleton<UIManager>.instance.Close(this);
            MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
            // Logged as PURCHASE_COMPLETE as soon as the request is sent, before any result
            // arrives.
            MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.PURCHASE_COMPLETE, AnalyticsLogger.EScreenContextType.NA);
        }
        else
        {
            MonoSingleton<GlobalUIHint>.instance.ShowTextHint(LocalizationManager.Get("LOC_NOTENOUGHGEM"), 1f, 1);
        }
    }

    private void OnBtnCancelClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1);
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SHOP;
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLOSE_DIALOG, AnalyticsLogger.EScreenContextType.NA);
    }
}
