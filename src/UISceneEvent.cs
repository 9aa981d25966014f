using UnityEngine;
using UnityEngine.UI;

// The events hub (form "UISceneEvent"): the way into the gold rush while one is on.
public class UISceneEvent : UIBase
{
    public static bool isFromMainMenu;

    [SerializeField]
    private Button _btnGoldRush;
    [SerializeField]
    private Button _btnBack;

    void Awake()
    {
        _btnGoldRush.onClick.AddListener(OnClickGoldRush);
        _btnBack.onClick.AddListener(OnClickBack);
    }

    public override void Open(object userData)
    {
        base.Open(userData);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT;
        _btnGoldRush.interactable = MonoSingleton<GoldRushEventController>.instance.GREventInfo != null;
        // the events seen once: the main menu's daily solo button leads to the daily solo from then on
        if (!TutorialProgressRecorder.IsTutorialCompleted(1004))
        {
            TutorialProgressRecorder.UpdateProgress(1004, true);
            TutorialProgressRecorder.SyncProgress();
        }
    }

    protected override void OnEscape()
    {
        OnClickBack();
    }

    private void OnClickGoldRush()
    {
        AudioManager.Instance.PlaySFX("SFX_Button");
        MonoSingleton<UIManager>.instance.Open("UISceneEventGoldRush");
        MonoSingleton<GoldRushEventController>.instance.StartGetStatus();
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.EVENT_GOLDRUSH;
    }

    private void OnClickBack()
    {
        AudioManager.Instance.PlaySFX("SFX_Back");
        MonoSingleton<UIManager>.instance.Close(this);
        MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.MAIN_MENU;
    }
}
