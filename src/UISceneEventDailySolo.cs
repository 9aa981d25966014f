using UnityEngine;
using UnityEngine.UI;

// The daily solo event screen (form "UISceneEventDailySolo").
public class UISceneEventDailySolo : UIBase
{
    public static bool isFromMainMenu;

    [SerializeField]
    private Button _btnBack;

    void Awake()
    {
        _btnBack.onClick.AddListener(OnClickBack);
    }

    protected override void OnEscape()
    {
        OnClickBack();
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
    }
}
