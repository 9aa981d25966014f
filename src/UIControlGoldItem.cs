/*
 * A shop row for one gold pack. Init fills in the title, amount and cost, and picks the icon from
 * the item's order. A nonzero promotion rate adds a badge: a bonus amount for a positive rate, or
 * a discount with the old price for a negative one. While _isCooldown is set, Update counts the
 * promotion time down and hides the promotion widgets at zero. Clicking opens the purchase dialog
 * for this item and, if a shop scene was given, passes it the dialog's finish event.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class UIControlGoldItem : MonoBehaviour
{
    [SerializeField] Text _txtTitle;
    [SerializeField] List<GameObject> _imgIconList;
    [SerializeField] Text _txtNum;
    [SerializeField] Text _txtCost;
    [SerializeField] Button _buyBtn;
    [SerializeField] GameObject _goCD;
    [SerializeField] Text _txtCD;

    [SerializeField] GameObject _goPrompt;
    [SerializeField] GameObject _goOldCost;
    [SerializeField] Text _txtOldCost;
    [SerializeField] Image _imgLine;
    
    [SerializeField] GameObject _goMore;
    [SerializeField] Text _txtMore;
    [SerializeField] GameObject _goOff;
    [SerializeField] Text _txtOff;


    public ShopItem _itemData;

    UISceneShop _uiSceneShop;
    /// <summary>
    /// Whole seconds are shown, truncated, so 90.7 seconds displays as 90.
    /// </summary>
    double _remainingSeconds = 0;//남은 시간(초)
    bool _isCooldown = false;

    string _dialogBuyGoldPath = "DialogBuyGold";

    void Awake()
    {
        _buyBtn.onClick.AddListener(OnClick);
    }
#region
    void Update()
    {
        if(_isCooldown)
        {
            _remainingSeconds -= Time.deltaTime;
            _txtCD.text = TimeManager.instance.CooldownNumFormatToTime((int)_remainingSeconds);

            // The label is written before this check, so on the last frame it shows the truncated
            // value, which is 0 for anything above -1.
            if (_remainingSeconds <= 0)
            {
                _isCooldown = false;
                OnCooldownComplete();
            }
        }
    }
    #endregion
    public void Init(ShopItem itemData, UISceneShop uiSceneShop = null)
    {
        _itemData = itemData;
        _uiSceneShop = uiSceneShop;

        _txtTitle.gameObject.transform.localPosition = new Vector3(0, 190, 0);
        _txtTitle.text = itemData.name;

        _txtNum.text = string.Format("{0:n0}", itemData.num);
        // Order is 1-based, so order 1 turns on the first icon. An order of 0, or one above the
        // list size, throws.
        _imgIconList[_itemData.order - 1].SetActive(true);

        _txtCost.text = string.Format("{0:n0}", itemData.costNum);

        // A rate of 0 means no promotion, so the prompt widgets stay as they are.
        if(_itemData.promotionRate != 0)
        {
            UpdateActivity();
        }
    }

#region 프로모션
    private void UpdateActivity()
    {
        _remainingSeconds = TimeManager.instance.RemainingSeconds(_itemData.dtEnd);

        _goPrompt.SetActive(true);

        if (_itemData.promotionRate > 0)
        {
            _goMore.SetActive(true);
            _goOff.SetActive(false);

            string strMore = LocalizationManager.Get("LOC_PROMOTION_MORENUMBER");
            // The rate is a fraction, so 0.2 becomes "20%". The sign is dropped because the branch
            // already tells bonus from discount.
            string strRate = (Mathf.Abs(_itemData.promotionRate) * 100).ToString() + "%";
            _txtMore.text = string.Format(strMore, strRate);

            _goOldCost.SetActive(false);

            _txtCost.text = _itemData.costNum.ToString();
            _txtCost.color = Color.white;

            // For example, num 1000 and promotionNum 200 show as "1,000+200".
            _txtNum.text = string.Format("{0:n0}", _itemData.num) + "+" + string.Format("{0:n0}", _itemData.promotionNum);
        }
        else
        {
            _goMore.SetActive(false);
            _goOff.SetActive(true);

            string strOff = LocalizationManager.Get("LOC_PROMOTION_LOWPRICELABEL");
            string strRate = (Mathf.Abs(_itemData.promotionRate) * 100).ToString() + "%";
            _txtOff.text = string.Format(strOff, strRate); 

            _goOldCost.SetActive(true);
            _txtOldCost.text = _itemData.oldCostNum.ToString();

            _txtCost.text = _itemData.costNum.ToString();
            _txtCost.color = Color.yellow;
        }
    }
#endregion

    public void OnClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        DialogBuyGold objDlg = (DialogBuyGold)UIManager.instance.Open(_dialogBuyGoldPath);
        objDlg.Init(_itemData);
        // Without a shop scene from Init, the finish event is not forwarded.
        if(_uiSceneShop != null)
            objDlg.OnPurchaseShopItemFinish +=_uiSceneShop.OnPurchseFinish;
        
        UIManager.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD;
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.EScreenType.DIALOG_BUY_GOLD);
    }

#region 프로모션
    /// <summary>
    /// Runs once, when the remaining time first reaches zero.
    /// </summary>
    private void OnCooldownComplete()
    {
        _goPrompt.SetActive(false);
        _goCD.SetActive(false);
    }
#endregion
}
