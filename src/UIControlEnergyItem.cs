/*
 * Shows an unlimited-energy offer. Init sets the title, the duration in hours and the default
 * cost, UpdateIapPrice can later replace the cost with a store price string, and a click starts an
 * in-app purchase of the item's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlEnergyItem : MonoBehaviour
{
    private const string loc_short_boost = "LOC_UNLIMITED_ENERGY_SHORT";

    private const string loc_turbo_boost = "LOC_UNLIMITED_ENERGY_TURBO";

    [SerializeField]
    private Text txtTitle;

    [SerializeField]
    private Text txtDesc;

    [SerializeField]
    private Image imgIcon;

    [SerializeField]
    private Text txtCost;

    [SerializeField]
    private Button btn;

    private ShopItem itemData;

    private bool isOutSideShop;

    private void Awake()
    {
        btn.onClick.AddListener(OnClick);
    }

    public void Init(ShopItem item, bool isOutSide = false)
    {
        // An effect time of exactly 1 hour uses the short-boost text. Any other duration uses the
        // turbo text.
        txtTitle.text = LocalizationManager.Get(item.effectTime == 1 ? "LOC_UNLIMITED_ENERGY_SHORT" : "LOC_UNLIMITED_ENERGY_TURBO");
        txtDesc.text = $"{item.effectTime}H";
        txtCost.text = item.costNum.ToString();
        itemData = item;
        isOutSideShop = isOutSide;
    }

    public void UpdateIapPrice(string price)
    {
        txtCost.text = price;
    }

    private void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        // The purchase is always marked as not part of a sale, and it passes whether this offer is
        // shown outside the shop.
        MonoSingleton<IAPManager>.instance.BuyProductID(itemData.id, isActivity: false, string.Empty, isOutSideShop);
    }
}
