/*
 * Loading screen that runs each time it is enabled. It resets the progress bar and a stopwatch,
 * waits until the progress control reports 100, sets isFinish, shows the transition unless the
 * tutorial reward-back flag is set, then hides itself. Callers drive progress through
 * SetTargetProgress and SetProgressSpeed. In DelayAdBattle mode it holds at 90 until four
 * TournamentController flags are all set.
 */
using System.Diagnostics;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 竞技场UI-加载界面
/// </summary>
public class UILayoutArenaLoading : UIBase {

    [SerializeField]
    UIControlLoadingProgress uiControlLoading;
    [SerializeField]
    Text _txtArenaTitle;
    [HideInInspector]
    public bool isFinish;

    public ELoadingType loadingType;

    /// <summary>
    /// Measures the time from enabling until a progress target of 100 is reached.
    /// </summary>
    Stopwatch _watch =new Stopwatch();

    public System.Diagnostics.Stopwatch watch {
        get {
            return _watch;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        StartCoroutine(StartInit());
    }

    protected override void OnDisable() {
        base.OnDisable();
    }

    /// <summary>
    /// Empty and without the base call, so escape input does nothing while loading.
    /// </summary>
    protected override void OnEscape() { 
    }

    IEnumerator StartInit() {
        uiControlLoading.Reset();
        uiControlLoading.UpdateMessage(LocalizationManager.Get("LOC_LOADING"));
        _watch.Reset();
        _watch.Start();
        if (loadingType == ELoadingType.DelayAdBattle) {
            uiControlLoading.UpdateProgress(90);
            while (!TournamentController.isFinishUpLoadBattleResult
                || !TournamentController.isFinishGetAIInfo
                || !TournamentController.isFinishGetPVPBattleResult
                || !TournamentController.isFinishGetADReward
                ) {
                yield return null;
            }
            uiControlLoading.UpdateProgress(100);
            _watch.Stop();
        }

        //等待加载进度完成
        while (uiControlLoading.progress < 100) {
            yield return null;
        }
        isFinish = true;

        //播放过场动画
        if(!TutorialActions.isRewardBack)
            MonoSingleton<LoadingManager>.instance.ShowLoading();

        // Disabling stops this coroutine; the next OnEnable starts a fresh one.
        gameObject.SetActive(false);
    }

    public void SetTargetProgress(int progress) {
        uiControlLoading.UpdateProgress(progress);

        if (progress >= 100) {
            _watch.Stop();
        }
    }

    public void SetProgressSpeed(float speed) {
        uiControlLoading.progressSpeed = speed;
    }

    public void SetTitle(string title) {
        _txtArenaTitle.text = title;
    }
}
