/*
 * Modal shop prompt that shows one of three panels by activity type and animates in. Close can
 * come from the close button, Escape, or a panel's OnClickCloseBtn callback. Every close path
 * plays a sound, asks GameManager for the next prompt when promptIndex is not -1, and closes
 * through UIManager. The shop button opens the shop scene first, then takes the same close path.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDialogShopPrompt : UIBase {
    [SerializeField]
    private GameObject _goContentRoot;
    [SerializeField]
    private Button _btnClose;
    [SerializeField]
    private Text _txtSpecialTitle;
    [SerializeField]
    private Text _txtCommonTitle;

    [SerializeField]
    public UIPanelSpecialPrompt _specialPanel;
    [SerializeField]
    public UIPanelCommonPrompt _goldPanel;
    [SerializeField]
    public UIPanelCommonPrompt _gemPanel;
    [SerializeField]
    private Button _btnGoToShop;

    /// <summary>
    /// Subscribed once here; the gold and gem panels raise OnClickCloseBtn when their countdown
    /// ends, so an expired offer closes the dialog.
    /// </summary>
    void Awake()
    {
        _btnClose.onClick.AddListener(OnCloseClick);
        _btnGoToShop.onClick.AddListener(OnGoToShopClick);
        _txtSpecialTitle.text = LocalizationManager.Get("LOC_PROMOTION_SPECIALOFFER");
        _txtCommonTitle.text = LocalizationManager.Get("LOC_PROMOTION_TITLE_5");
        _specialPanel.OnClickCloseBtn += OnCloseClick;
        _goldPanel.OnClickCloseBtn += OnCloseClick;
        _gemPanel.OnClickCloseBtn += OnCloseClick;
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
        OnCloseClick();
    }

    /// <summary>
    /// All panels are hidden first. titleStr and shopItemList reach only the gem and gold panels,
    /// and BOX shows no panel but still animates.
    /// </summary>
    public void ShowPrompt(ShopActivityItem.EActivityItemType type,string titleStr =null,List<ShopItem> shopItemList = null)
    {
        _specialPanel.gameObject.SetActive(false);
        _goldPanel.gameObject.SetActive(false);
        _gemPanel.gameObject.SetActive(false);
        switch (type)
        {
            case ShopActivityItem.EActivityItemType.PACK:
                _specialPanel.gameObject.SetActive(true);
                // The close button's height follows the shown panel: 265 for pack, 500 for gem and
                // 275 for gold.
                _btnClose.gameObject.transform.localPosition = new Vector3(450, 265, 0);
                break;
            case ShopActivityItem.EActivityItemType.BOX:

                break;
            case ShopActivityItem.EActivityItemType.GEM_ADD_NUM:
            case ShopActivityItem.EActivityItemType.GEM_REDUCE_PRI:
                _gemPanel.gameObject.SetActive(true);
                _btnClose.gameObject.transform.localPosition = new Vector3(450, 500, 0);
                _gemPanel.InitPanel(titleStr, shopItemList);
                break;
            case ShopActivityItem.EActivityItemType.GOLD:
                _goldPanel.gameObject.SetActive(true);
                _btnClose.gameObject.transform.localPosition = new Vector3(450, 275, 0);
                _goldPanel.InitPanel(titleStr, shopItemList);
                break;
        }
        // The content starts at zero scale and grows to full size over 0.5 s after a 0.2 s delay.
        _goContentRoot.transform.localScale = Vector3.zero;
        LeanTween.scale(_goContentRoot, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo).setDelay(0.2f);

    }

    private void OnCloseClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1f, false);
        if (MonoSingleton<GameManager>.instance.promptIndex != -1)
        {
            // The next prompt is generated before this dialog closes.
            MonoSingleton<GameManager>.instance.GenerateShopPromptDialog();
        }
        MonoSingleton<UIManager>.instance.Close(this, null);
    }

    private void OnGoToShopClick()
    {
        UISceneShop scene=(UISceneShop)MonoSingleton<UIManager>.instance.Open("UISceneShop", null);
        OnCloseClick();
    }
}
