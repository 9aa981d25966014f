/*
 * Shows a purchase dialog for a box paid with gems. Init copies the given shop item, shows its
 * image, and resolves the player's arena-specific reward box to fill in the gold range, card count
 * and cost. The Buy handler checks gems before handing the item to PurchaseManager. Init must run
 * before Buy, since Buy reads _boxData. Buy forwards the handlers on OnPurchaseShopItemFinish and
 * closes the dialog at once without waiting for the result, while Cancel and Escape close it and
 * log navigation back to the shop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBuyBox : UIBase
{
    [SerializeField]
    private List<GameObject> _imgGOList;

    [SerializeField]
    private Text _txtTitle;
    [SerializeField]
    private Text _goldNum;
    [SerializeField]
    private Text _cardNum;
    [SerializeField]
    private Text _cardTypeNum;
    [SerializeField]
    private Text _txtCostNum;

    [SerializeField]
    private Button _btnBuy;
    [SerializeField]
    private Button _btnCancel;

    private ShopItem _boxData;
    private float _dialogAnimTime = 0.5f;

    /// <summary>
    /// Raised only through PurchaseManager. A buy click adds this event's current delegate list to
    /// PurchaseManager's event, so handlers subscribed after that click are not forwarded.
    /// </summary>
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

    // Update is called once per frame
    void Update()
    {
    }

    public void OnBtnBuyClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        if (UserProfile.current.gameInfo.gem >= _boxData.costNum)
        {
            // isActivity is true only while dtEnd is still in the future, judged by TimeManager's
            // remaining seconds.
            _boxData.isActivity = TimeManager.instance.RemainingSeconds(_boxData.dtEnd) > 0 ? true : false;
            MonoSingleton<PurchaseManager>.instance.onPurchaseShopItemFinish += OnPurchaseShopItemFinish;
            MonoSingleton<PurchaseManager>.instance.PurchaseShopItem(_boxData, null);

            MonoSingleton<LoadingManager>.instance.ShowLoading();
            MonoSingleton<LoadingManager>.instance.message = LocalizationManager.Get("LOC_LOADING");

            // Closes right after the request is sent; callers learn the outcome only through the
            // forwarded handlers while the loading overlay is up.
            MonoSingleton<UIManager>.instance.Close(this);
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
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(
            AnalyticsLogger.EScreenType.DIALOG_BUY_BOX,
            AnalyticsLogger.EScreenType.SHOP,
            AnalyticsLogger.ENavActionType.CLOSE_DIALOG,
            AnalyticsLogger.EScreenContextType.NA);
    }

    public void Init(ShopItem boxData)
    {
        // Copies the fields into a fresh ShopItem, so the later id overwrite and the isActivity
        // flag never change the caller's item. Fields not copied here keep their defaults.
        _boxData = new ShopItem();
        _boxData.costIcon = boxData.costIcon;
        _boxData.costNum = boxData.costNum;
        _boxData.costType = boxData.costType;
        _boxData.icon = boxData.icon;
        _boxData.id = boxData.id;
        _boxData.itemType = boxData.itemType;
        _boxData.name = boxData.name;
        _boxData.num = boxData.num;
        _boxData.order = boxData.order;
        _boxData.shopId = boxData.shopId;
        _boxData.dtEnd = boxData.dtEnd;

        foreach (var imgGO in _imgGOList)
        {
            imgGO.SetActive(false);
        }

        // order is 1-based: order 3 shows the third image, and an order of 0 or past the list
        // count throws.
        _imgGOList[boxData.order - 1].SetActive(true);

        _txtTitle.text = boxData.name;
        var tempMatchDict = new Dictionary<int, ShopBoxDetail>();
        if (!MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(boxData.id, out tempMatchDict))
        {
            return;
        }

        var matchBoxInfo = new ShopBoxDetail();
        if (!MonoSingleton<ShopDataManager>.instance.ShopBoxMatch.TryGetValue(boxData.id, out tempMatchDict))
        {
            return;
        }

        RewardBoxTemplateInfo realBoxInfo = null;
        // The lookup runs box id, then the arena map from ShopBoxMatch, then the detail for the
        // player's arena, then the reward box template. Any missing link returns early and leaves
        // the gold, card and cost texts as they were.
        int myArena = PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint);
        if (!tempMatchDict.TryGetValue(myArena, out matchBoxInfo) || matchBoxInfo == null)
        {
            return;
        }
        GamePlayDataManager.instance.rewardBoxInfos.TryGetValue(matchBoxInfo.boxId, out realBoxInfo);
        if (realBoxInfo == null)
        {
            return;
        }
        // Replaces the shop id with the arena-specific template id, so the purchase request names
        // that box.
        _boxData.id = realBoxInfo.id;
        string formattedString = "{0}-{1}";
        // minGold 1200 and maxGold 3500 give "1,200-3,500" under a culture that groups digits with
        // commas.
        _goldNum.text = string.Format(formattedString, string.Format("{0:n0}", realBoxInfo.minGold), string.Format("{0:n0}", realBoxInfo.maxGold));
        _cardNum.text = realBoxInfo.dropItemNum.ToString();
        string cardTypeNum = LocalizationManager.Get("LOC_SHOP_BOXDES");

        _txtCostNum.text = string.Format("{0:n0}", boxData.costNum);
        // Red when the profile's gems are below the cost.
        _txtCostNum.color = (UserProfile.current.gameInfo.gem >= boxData.costNum) ? Color.white : Color.red;
        Debugger.Log("Dialog Init");
    }
}
