using System.Collections;
using System.Collections.Generic;
using UnityEngine;
#if USING_UNITY_ADVERTISEMENT
using UnityEngine.Advertisements;
#endif
using UnityEngine.UI;

public class UIDuelGameResultMenu : MonoSingleton<UIDuelGameResultMenu>
{
    const string dialogDraw = "UIDialogDuelResultNew";
    const string dialogWin = "UIDialogDuelResultNew";
    const string dialogLose = "UIDialogDuelResultNew";
    const string dialogUnKnown = "UIDialogDuelResult_Unknown";
    public Callback onClickOk;
    public Callback onClickRematch;

    private GameObject dialogObj;
    private bool isWin;
    public int duelpointChange;
    private int goldReward;
    private int expReward;

    public void ShowGameResultMenu(AiPVPBattleResultInfo resultInfo, bool isUpdateData = false)
    {
        AiPVPPlayerInfo battleInitPlayerInfo = null;
        AiPVPPlayerInfo battleInitOpponentPlayerInfo = null;
        if (resultInfo.attackerInfo.userId == UserProfile.current.account.id)
        {
            battleInitPlayerInfo = resultInfo.attackerInfo;
            battleInitOpponentPlayerInfo = resultInfo.defenderInfo;
        }
        else if (resultInfo.defenderInfo.userId == UserProfile.current.account.id)
        {
            battleInitPlayerInfo = resultInfo.defenderInfo;
            battleInitOpponentPlayerInfo = resultInfo.attackerInfo;
        }
        //from AI
        MonoSingleton<UIManager>.instance.Open(dialogWin);
        if (battleInitPlayerInfo.score > battleInitOpponentPlayerInfo.score)
        {
            if (!isUpdateData)
            {
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_WIN;
                UIDialogDuelResult dlg = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogDuelResult>(dialogWin);
                dlg.aiBattleInfo = resultInfo;
                dlg.Appear();
                dlg.onClickOk = OnClickOkDuelResult;
                dlg._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
                dlg.onClickWatchAd = OnClickWatchVedio;
                dialogObj = dlg.gameObject;
            }
            else
            {
                dialogObj.GetComponent<UIDialogDuelResult>().aiBattleInfo = resultInfo;
            }
        }
        else if (battleInitPlayerInfo.score < battleInitOpponentPlayerInfo.score)
        {
            if (!isUpdateData)
            {
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_LOSE;
                UIDialogDuelResult dlg = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogDuelResult>(dialogWin);
                dlg.aiBattleInfo = resultInfo;
                dlg.Appear();
                dlg.onClickOk = OnClickOkDuelResult;
                dlg._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
                dlg.onClickWatchAd = OnClickWatchVedio;
                dialogObj = dlg.gameObject;
            }
            else
            {
                dialogObj.GetComponent<UIDialogDuelResult>().aiBattleInfo = resultInfo;
            }
        }
        else if (battleInitPlayerInfo.score == battleInitOpponentPlayerInfo.score)
        {
            if (!isUpdateData)
            {
                MonoSingleton<UIManager>.instance.TopScreenType = AnalyticsLogger.EScreenType.DIALOG_DUEL_DRAW;
                UIDialogDuelResult dlg = MonoSingleton<UIManager>.instance.GetUIComponent<UIDialogDuelResult>(dialogWin);
                dlg.aiBattleInfo = resultInfo;
                dlg.Appear();
                dlg.onClickOk = OnClickOkDuelResult;
                dlg._btnRematch.onClick.AddListener(OnClickRematchDuelResult);
                dlg.onClickWatchAd = OnClickWatchVedio;
                dialogObj = dlg.gameObject;
            }
            else
            {
                dialogObj.GetComponent<UIDialogDuelResult>().aiBattleInfo = resultInfo;
            }
        }
        MonoSingleton<AnalyticsLogger>.instance.LogScreen(AnalyticsLogger.EScreenType.BATTLE_SCENE, 
            MonoSingleton<UIManager>.instance.TopScreenType,
            AnalyticsLogger.ENavActionType.GAME_ENDS);
    }

    // The older duels' result (PVPManager): unknown while the rival has not played, else the finished match.
    public void ShowGameResultMenu(PVPBattleInfo info)
    {
        if (info.attackerScore < 0 || info.defenderScore < 0)
        {
            UIDialogDuelResultUnknown dlg = (UIDialogDuelResultUnknown)MonoSingleton<UIManager>.instance.Open(dialogUnKnown);
            dlg.info = info;
            dlg.onClickOk += d => onClickOk();
            dlg.onClickRematch += d => OnClickRematchDuelResult();
            dialogObj = dlg.gameObject;
        }
        else
        {
            UIDialogDuelResultLose dlg = (UIDialogDuelResultLose)MonoSingleton<UIManager>.instance.Open("UIDialogDuelResultLose");
            dlg.info = info;
            dlg.onClickOk += d => onClickOk();
            dlg.onClickRematch += d => OnClickRematchDuelResult();
            dialogObj = dlg.gameObject;
        }
    }

    private void OnClickWatchVedio(int gold, int exp)
    {
        goldReward = gold;
        expReward = exp;
        UIDialogDuelResult dialogResult = dialogObj.GetComponent<UIDialogDuelResult>();
        dialogResult._btnWatchVedio.interactable = false;
        dialogResult.hasPlayedAd = true;
        InputListener.Get(dialogResult._btnWatchVedio.gameObject).enabled = true; // enable input

        //进入播放广告阶段
        Debugger.Log("UIGameResultMenu::OnClickViewAdsButton");
        AudioManager.Instance.PlaySFX("SFX_Button");
        AudioManager.Instance.StopBGM();

        MonoSingleton<AdvertisementManager>.instance.onShowAdSuccess = OnShowAdSuccess;
        MonoSingleton<AdvertisementManager>.instance.onShowAdFailed = OnShowAdFailed;
        MonoSingleton<AdvertisementManager>.instance.ShowAd("tournamentVideo");
    }

    private IEnumerator DummyWatchVedio()
    {
        yield return new WaitForSeconds(2.0f);
        OnShowAdSuccess(string.Empty, string.Empty);
    }

    private void OnShowAdSuccess(string placementId, object customArgs)
    {
        Debugger.Log("OnAdsFinished()");
        MonoSingleton<TournamentController>.instance.StartGetWatchVedioreward(goldReward, expReward);
        dialogObj.GetComponent<UIDialogDuelResult>().RefreshWatchAdRewardUI();

        AudioManager.Instance.PlayBGM("m_menu");

    }

    private void OnShowAdFailed(string placementId, object customArgs)
    {
        Debugger.Log("OnAdsFailed()");
        AudioManager.Instance.PlayBGM("m_menu");
    }

    private void OnClickOkDuelResult(UIDialogDuelResult dlg)
    {
        UIDialogDuelResult duelveditlg = dialogObj.GetComponent<UIDialogDuelResult>();
        //unfinish rate can not close result dialog
        if (duelveditlg != null && !duelveditlg.isRateCalled && duelveditlg.RateMe())
        {
            return;
        }

        if (dialogObj != null)
        {
            MonoSingleton<UIManager>.instance.CloseTop();
        }

        if (onClickOk != null)
        {
            onClickOk();
        }
    }

    private void OnClickRematchDuelResult()
    {
        if (onClickRematch != null)
        {
            onClickRematch();
        }
    }

    public void DestryDialog()
    {
        if (dialogObj != null)
        {
            MonoSingleton<UIManager>.instance.CloseTop();
        }
    }
}
