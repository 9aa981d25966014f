using UnityEngine;

// The arena page: its layouts and dialogs, and the footer its main and record pages share. Each time it shows it
// runs the arena's start (popups, level-up, arena change); opened from the menu it also fetches the arena's records
// and an opponent, back from a match it shows the stars won.
public class UISceneTournament : UIBase
{
    private const string FOOTER_PREFAB = "Prefabs/UIFixedFooter";

    public static bool isFromPVPResult;

    public UILayoutPVPMainPage uiLayoutPVPMainPage;
    public UILayoutPVPRecordPage uiLayoutPVPRecordPage;
    public UILayoutPVPLoading uiLayoutPVPLoading;
    public UILayoutArenaLoading uiLayoutArenaLoading;
    public UILayoutPVPArena uiLayoutPVPArena;
    public UILayoutPVPBoxEarn uiLayoutPVPBoxEarn;
    public UIDialogPlayerLevelup uiDialogLevelUp;
    public UIDialogArenaChange uiDialogArenaChange;
    public UIDialogPVPMessage uiDialogPVPMessage;

    [HideInInspector]
    public GameObject _goFooter;

    void Awake()
    {
        GameObject footer = Instantiate(MonoSingleton<ResourceManager>.instance.GetAsset<GameObject>(FOOTER_PREFAB));
        footer.GetComponent<RectTransform>().SetParent(transform, false);
        uiLayoutPVPMainPage._uiFooter = footer.GetComponent<UIControlFooter>();
        uiLayoutPVPRecordPage._uiFooter = uiLayoutPVPMainPage._uiFooter;
        _goFooter = footer;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        uiLayoutPVPMainPage.LoadAsset();
        StartCoroutine(MonoSingleton<TournamentController>.instance.StartInitArena());
        if (isFromPVPResult)
        {
            uiLayoutPVPMainPage.OnStarAnimationStart();
            uiLayoutPVPMainPage.OnStarAnimationEnd();
        }
        else
        {
            // Nothing is shown yet: the server hands back the opponent it holds for the player, without a skip.
            UserProfile.current.gameInfo.currentOpponentId = string.Empty;
            MonoSingleton<TournamentController>.instance.StartGetPVPBattleResult();
            MonoSingleton<TournamentController>.instance.StartPVPMatching();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        isFromPVPResult = false;
    }

    public void SetFooter(GameObject footer)
    {
        _goFooter = footer;
    }

    public override void Resume()
    {
        base.Resume();
        uiLayoutPVPMainPage.RefreshFooter();
    }
}
