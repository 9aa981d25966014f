/*
 * Shows a credits panel that fades in over two seconds, then after a one-second delay scrolls
 * upward for 100 seconds and closes itself when the scroll ends. The close button or Escape closes
 * it early. Both tweens ignore time scale, so they still run when the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDialogCredits : UIBase
{

    [SerializeField]
    private CanvasGroup cgPanel;
    [SerializeField]
    private RectTransform tfPanel;
    [SerializeField]
    private Button btnClose;

    // Use this for initialization
    void Start()
    {
        LeanTween.alphaCanvas(cgPanel, 1.0f, 2.0f).setOnComplete(()=>
            LeanTween.moveLocalY(tfPanel.gameObject, tfPanel.sizeDelta.y + 800f, 100.0f).setDelay(1.0f).setIgnoreTimeScale(true).setOnComplete(()=>{
                CloseUI();
            })
         ).setIgnoreTimeScale(true);
        btnClose.onClick.AddListener(OnClickClose);        
    }

    // Update is called once per frame
    void Update()
    {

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
        OnClickClose();
    }

    void OnClickClose()
    {
        CloseUI();
    }

    void CloseUI()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        // Stops the scroll tween so its completion callback cannot call CloseUI a second time.
        LeanTween.cancel(tfPanel.gameObject);
        MonoSingleton<UIManager>.instance.Close(this);

        // Logs the close as a navigation to the settings screen.
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(MonoSingleton<AnalyticsLogger>.instance.lastScreenType, AnalyticsLogger.EScreenType.SETTING,
            AnalyticsLogger.ENavActionType.CLICK_CLOSE, AnalyticsLogger.EScreenContextType.NA, AnalyticsLogger.EScreenSubScreen.NA);

        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.SETTING;
    }

}
