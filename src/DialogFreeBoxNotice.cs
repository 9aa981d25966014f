/*
 * Pops up a notice about a free box. On Start the panel grows from zero to full scale over 0.5 s
 * with an ease-out curve. Open goes to the shop scrolled to the free box area and logs the
 * navigation and a shop start event, while Cancel or Escape just close it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogFreeBoxNotice : UIBase
{
    [SerializeField]
    private Button _btnOpen;
    [SerializeField]
    private Button _btnCancel;
    [SerializeField]
    private GameObject _panel;

    // Use this for initialization
    void Start()
    {
        _btnOpen.onClick.AddListener(OnBtnOpenClick);
        _btnCancel.onClick.AddListener(OnBtnCancelClick);

        _panel.transform.localScale = Vector3.zero;
        LeanTween.scale(_panel, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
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

    public void OnBtnOpenClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Button", 1);
        // The cast throws if Open returns a different screen type; a null result only skips the
        // scroll.
        var sceneShop = (UISceneShop)MonoSingleton<UIManager>.instance.Open("UISceneShop");
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.EScreenType.SHOP, AnalyticsLogger.ENavActionType.CLICK_BUTTON, AnalyticsLogger.EScreenContextType.NA);
        MonoSingleton<AnalyticsLogger>.instance.LogShopStartEvent(MonoSingleton<AnalyticsLogger>.instance.GetSessionId("ShopStart"), "free_box_notice", "not_available");
        if (sceneShop != null)
        {
            sceneShop.ScrollToFreeBoxArea();
        }
        MonoSingleton<UIManager>.instance.Close(this);
    }

    private void OnBtnCancelClick()
    {
        AudioManager.Instance.PlaySFX("SFX_Back", 1);
        MonoSingleton<UIManager>.instance.Close(this);
    }
}
