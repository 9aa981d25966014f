/*
 * Lists the PVP arenas as cells built from a prefab, and opens a box reward dialog for an arena
 * when its box is clicked. RefreshArenaUnlock passes the arena list taken from PVPDataManager to
 * RefreshArenaCell. RefreshArenaCell reuses existing cells, creates or destroys the difference and
 * re-initializes each cell. Close and escape both hide the layout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PVP 竞技场 UI
/// </summary>
public class UILayoutPVPArena : UIBase {
	private const string UI_CONTROL_ARENA_CELL = "UIControlPVPArenaCell";    // 竞技场小块
    public const string UI_DIALOG_ARENA_BOX_INFO = "UIDialogArenaBoxInfo";//宝箱奖励信息界面
    

    [SerializeField] private RectTransform _rtfArenaCellRoot;
    [SerializeField] private Button _btnClose;

	private SpriteSet _spSetThemeTitleBg;

	private List<UIControlArenaCell> uiControlArenaCells = new List<UIControlArenaCell>();
	private List<PVPArenaInfo> arenaInfos;


	void Start() {
        _btnClose.onClick.AddListener(OnClickClose);
		// Snapshot of the arena values; arenas added to the dictionary later are not listed unless
		// this list is rebuilt.
		arenaInfos = new List<PVPArenaInfo>(PVPDataManager.instance.pvpAreaInfos.Values);
	}
	
	protected override void OnEnable() {
        base.OnEnable();
	}

	protected override void OnDisable() {
        base.OnDisable();
    }

	protected override void OnEscape() {
		OnClickClose();
	}

	//=========================================================================================================
    // 功能函数
    //=========================================================================================================
    public void RefreshArenaCell(List<PVPArenaInfo> infos) {
        // A needNum of zero destroys every cell.
        int needNum = infos.Count;

        // 对Cell 对象 创建或销毁实例
        if (needNum < uiControlArenaCells.Count) {
            for (int i = needNum; i < uiControlArenaCells.Count; ++i) {
                Destroy(uiControlArenaCells[i].gameObject);
            }
            // E.g. five cells for three infos destroys cells 3 and 4 and removes two entries from
            // index 3, keeping the list and the scene in step.
            uiControlArenaCells.RemoveRange(needNum, uiControlArenaCells.Count - needNum);
        } else if(needNum > uiControlArenaCells.Count) {
            for (int i = uiControlArenaCells.Count; i < needNum; ++i) {
                uiControlArenaCells.Add(CreateArenaCell(_rtfArenaCellRoot));
            }
        }

        for (int i = 0; i < infos.Count; ++i) {
            // Every refresh passes the main page's title background sprite set to each cell.
            uiControlArenaCells[i].InitThemeItemSp(MonoSingleton<TournamentController>.instance.uiSceneTournament.uiLayoutPVPMainPage._chapterTitleBgSpriteSet);   
            uiControlArenaCells[i].Init(infos[i],false);
            // Assigned rather than added, so repeated refreshes keep one handler per cell.
            uiControlArenaCells[i].onClickArenaBox = OnClickRewardBox;
        }
    }

    /// <summary>
    /// 刷新竞技场解锁情况
    /// </summary>
    public void RefreshArenaUnlock() {
        // Covers a call that arrives before Start has run.
        if (arenaInfos==null) {
            arenaInfos = new List<PVPArenaInfo>(PVPDataManager.instance.pvpAreaInfos.Values);
        }

        RefreshArenaCell(arenaInfos);
    }



    /// <summary>
    /// 创建CELL
    /// </summary>
    /// <param name="rtfParent"></param>
    /// <returns></returns>
    UIControlArenaCell CreateArenaCell(RectTransform rtfParent) {
        GameObject go = null;
        UIControlArenaCell uiControlArenaCell = null;
        

        GameObject tmp = Resources.Load<GameObject>(UI_CONTROL_ARENA_CELL);
        go = GameObject.Instantiate(tmp);
        uiControlArenaCell = go.GetComponent<UIControlArenaCell>();
        // false keeps the prefab's local layout instead of its world position.
        uiControlArenaCell.GetComponent<RectTransform>().SetParent(rtfParent, false);
        go.gameObject.SetActive(true);

        return uiControlArenaCell;
    }

    /// <summary>
    /// 点击奖杯宝箱
    /// </summary>
    void OnClickRewardBox(int arenaID) {
        AudioManager.Instance.PlaySFX("SFX_Button");

        GameObject go = null;
        UIDialogArenaBoxInfo uiControlArenaBoxInfo = null;

        GameObject tmp = Resources.Load<GameObject>(UI_DIALOG_ARENA_BOX_INFO);

        go = GameObject.Instantiate(tmp);
        uiControlArenaBoxInfo = go.GetComponent<UIDialogArenaBoxInfo>();
        // The dialog is parented under this layout, so it is shown inside it.
        uiControlArenaBoxInfo.GetComponent<RectTransform>().SetParent((gameObject.transform), false);
        List<PVPArenaBoxInfo> boxInfos = null;
        // boxInfos stays null when the arena has no box entry, and is passed on as it is.
        PVPDataManager.instance.pvpArenaBoxInfos.TryGetValue(arenaID, out boxInfos);
        uiControlArenaBoxInfo.Init(boxInfos);

        PVPArenaInfo arenaInfo = null;
        PVPDataManager.instance.pvpAreaInfos.TryGetValue(arenaID, out arenaInfo);
        // The arena name is a localization key.
        uiControlArenaBoxInfo.SetTitleName(LocalizationManager.Get(arenaInfo.name));

        go.gameObject.SetActive(true);


    }

	//=========================================================================================================
	// 按钮回调函数
	//=========================================================================================================
	void OnClickOK() {
		gameObject.SetActive(false);
	}

	void OnClickClose() {
        // Close and escape share this path: play the back sound, then hide.
        AudioManager.Instance.PlaySFX("SFX_Back");
        gameObject.SetActive(false);
	}
}
