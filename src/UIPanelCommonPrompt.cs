/*
 * Fills a prompt panel with box, gem or gold item controls loaded from Resources prefabs, and
 * counts down to an offer's end. Gem prices are replaced by the store's localized price string
 * from IAPManager. When the countdown reaches zero it raises OnClickCloseBtn, which the shop
 * prompt dialog uses to close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class UIPanelCommonPrompt : MonoBehaviour {

    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private RectTransform _transformContainer;
    [SerializeField]
    private Text _txtCD;  

    /// <summary>
    /// These prefab names are passed to Resources.Load, so they must match assets under a Resources
    /// folder.
    /// </summary>
    private string _boxItemPrefab = "UIControlBoxItem";
    private string _gemItemPrefab = "UIControlGemItem";
    private string _goldItemPrefab = "UIControlGoldItem";

    private bool _isCooldown = false;
    private double _remainingSeconds;

    public Callback OnClickCloseBtn;
    void Update()
    {
        if (_isCooldown)
        {
            _remainingSeconds -= Time.deltaTime;
            // The int cast truncates, so 59.9 seconds shows as 59.
            _txtCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_remainingSeconds);
            if (_remainingSeconds <= 0)
            {
                _isCooldown = false;
                OnCooldownComplete();
            }
        }
    }

    public void InitPanel(string titleStr, System.Collections.Generic.List<ShopItem> shopItemList)
    {
        _txtTitle.text = titleStr;
        // Items are appended to the container without clearing it. Each item overwrites
        // _remainingSeconds and the timer visibility, so the last item decides both: items ending
        // in 600 and then 300 seconds give a 300-second countdown.
        for (int i = 0; i < shopItemList.Count; i++)
        {
            ShopItem itemData = shopItemList[i];
            _remainingSeconds = TimeManager.instance.RemainingSeconds(itemData.dtEnd);
            if (_remainingSeconds > 0)
            {             
                // Once set, _isCooldown stays true even if a later item has already ended; a
                // non-positive value then ends the countdown on the next frame.
                _isCooldown = true;
            }
            _txtCD.gameObject.transform.parent.gameObject.SetActive(itemData.isShowTimer);
            switch (itemData.itemType)
            {
                case ShopItem.EItemType.BOX:
                    {
                        GameObject boxItemGO = Resources.Load<GameObject>(_boxItemPrefab);
                        UIControlBoxItem _boxItem = Instantiate(boxItemGO).GetComponent<UIControlBoxItem>();
                        _boxItem.Init(itemData, null);
                        // Passing false keeps the prefab's local layout values instead of
                        // preserving its world position.
                        _boxItem.GetComponent<RectTransform>().SetParent(_transformContainer, false);
                        break;
                    }
                case ShopItem.EItemType.GEM:
                    {
                        GameObject gemItemGO = Resources.Load<GameObject>(_gemItemPrefab);
                        UIControlGemItem _gemItem = Instantiate(gemItemGO).GetComponent<UIControlGemItem>();
                        _gemItem.Init(itemData, null);
                        // Scans every store product for a matching id, so the store controller
                        // must already be initialized. Without a match, the price set by Init
                        // stays.
                        foreach (Product product in IAPManager.m_StoreController.products.all)
                        {
                            if (product.definition.id == itemData.id)
                            {
                                _gemItem.UpdatePriceByIAPData(product.metadata.localizedPriceString);
                            }
                        }
                        _gemItem.GetComponent<RectTransform>().SetParent(_transformContainer, false);
                        break;
                    }
                case ShopItem.EItemType.GOLD:
                    {
                        GameObject goldItemGO = Resources.Load<GameObject>(_goldItemPrefab);
                        UIControlGoldItem _goldItem = Instantiate(goldItemGO).GetComponent<UIControlGoldItem>();
                        _goldItem.Init(itemData, null);
                        _goldItem.GetComponent<RectTransform>().SetParent(_transformContainer, false);
                        break;
                    }
            }
        }

    }

    private void OnCooldownComplete()
    {
        if (OnClickCloseBtn!=null)
        {
            OnClickCloseBtn();
        }
    }
}
