/*
 * Popup that announces a move to another arena, either up or down. Init picks the text, sprites
 * and effect for the direction and activates the popup. It then sets up the embedded arena cell
 * and routes the cell's box clicks to a box-info dialog, and logs analytics. OK hides the popup,
 * resets the cell and sets a flag on TournamentController.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDialogArenaChange : UIBase {

    [SerializeField] private UIControlArenaCell arenaCell;
    [SerializeField] private Button _btnOk;
    [SerializeField] private Text _txtContent;
    [SerializeField] private Image _imgBg;
    [SerializeField] private Image _imgTitle;
    [SerializeField] private Sprite _spNegativeTitle;
    [SerializeField] private Sprite _spPossitiveTitle;
    [SerializeField] private Sprite _spNegativeBg;
    [SerializeField] private Sprite _spPossitiveBg;
    [SerializeField] private GameObject _goVFX;

    private SpriteSet _spSetThemeTitleBg;
    // Use this for initialization
    void Start () {
        _btnOk.onClick.AddListener(OnClickOK);
    }


    protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    protected override void OnEscape() {
        OnClickOK();
    }

    /// <summary>
    /// isPossitive true gives the level-up text, the positive sprites and the visible effect. false
    /// gives the down text, the negative sprites and a hidden effect.
    /// </summary>
    public void Init(PVPArenaInfo arenaInfo, bool isPossitive = true) {
        if (isPossitive) {
            _txtContent.text = LocalizationManager.Get("LOC_LEVELUP_REACHLEVEL");
            _imgBg.sprite = _spPossitiveBg;
            _imgTitle.sprite = _spPossitiveTitle;
            _goVFX.SetActive(true);
        } else {
            _txtContent.text = LocalizationManager.Get("LOC_ARENACHANGE_DOWN");
            _imgBg.sprite = _spNegativeBg;
            _imgTitle.sprite = _spNegativeTitle;
            _goVFX.SetActive(false);
        }

        Debugger.Log("[arenaChange]Init Begin");
        // Init activates the object itself, so callers can keep the popup inactive until they call
        // Init.
        gameObject.SetActive(true);
        arenaCell.InitBgHeight(1147);
        // The theme sprite set is read from the PVP main page. If it is null, only a log line is
        // written and the cell's theme items are left as they were.
        if (TournamentController.instance.uiSceneTournament.uiLayoutPVPMainPage._chapterTitleBgSpriteSet != null) {
            arenaCell.InitThemeItemSp(TournamentController.instance.uiSceneTournament.uiLayoutPVPMainPage._chapterTitleBgSpriteSet);
        } else {
            Debugger.Log("<color=red>PVPThemeTitleBg is null in arena change</color>");
        }
        arenaCell.Init(arenaInfo);
        // The handler is assigned after arenaCell.Init, and the cell passes an arena id to
        // OnClickRewardBox.
        arenaCell.onClickArenaBox = OnClickRewardBox;
        Debugger.Log("[arenaChange]Init Success");

        //analytics
        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA, AnalyticsLogger.EScreenType.ARENA_CHANGE);
        //milestone log
        Debug.Log("arenaId:" + arenaInfo.arenaId);
        Debug.Log("bestArenaLtd:" + AnalyticsLogger.instance.headerProperties.staticHeader.bestArenaLtd);

        // A milestone is logged only when this arena id exceeds the best arena in the analytics
        // header. Its label uses the arena derived from the user's current duel points, not
        // arenaInfo.arenaId.
        if (AnalyticsLogger.instance.headerProperties.staticHeader.bestArenaLtd < arenaInfo.arenaId) {
            AnalyticsLogger.instance.LogMilestoneEvent(AnalyticsLogger.EMilestoneType.ARENA, "arena_" + PVPDataManager.instance.GetArenaByDuelPoint(UserProfile.current.gameInfo.duelpoint));
        }
    }

    /// <summary>
    /// The popup is hidden, not destroyed, so the same instance is reused by later Init calls.
    /// isArenaChangePopupClosed tells TournamentController the popup was dismissed.
    /// </summary>
    private void OnClickOK() {
        AudioManager.Instance.PlaySFX("SFX_Button");
        gameObject.SetActive(false);
        // The cell is cleared here so the next Init starts from a reset cell.
        arenaCell.Reset();
        TournamentController.instance.isArenaChangePopupClosed = true;

        AnalyticsLogger.instance.LogScreen(AnalyticsLogger.EScreenType.ARENA_CHANGE, AnalyticsLogger.EScreenType.ARENA);
    }

    /// <summary>
    /// Loads the box-info prefab from Resources and parents it under this popup, with
    /// worldPositionStays false so it keeps its local layout. As a child, it is hidden together
    /// with this popup. The box list and the arena info are both looked up by arenaID.
    /// </summary>
    private void OnClickRewardBox(int arenaID) {
        GameObject dialog = null;
        UIDialogArenaBoxInfo panel = null;

        GameObject prefab = Resources.Load<GameObject>("UIDialogArenaBoxInfo");
        dialog = Instantiate(prefab);
        panel = dialog.GetComponent<UIDialogArenaBoxInfo>();
        panel.GetComponent<RectTransform>().SetParent(gameObject.transform, false);       

        List<PVPArenaBoxInfo> arenaBoxInfos = null;
        PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(arenaID, out arenaBoxInfos);
        panel.Init(arenaBoxInfos);

        PVPArenaInfo arenaInfo = null;
        PVPDataManager.instance.pvpAreaInfos.TryGetValue(arenaID, out arenaInfo);
        panel.SetTitleName(LocalizationManager.Get(arenaInfo.name));

        dialog.gameObject.SetActive(true);
    }
}
