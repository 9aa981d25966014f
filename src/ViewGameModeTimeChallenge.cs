/*
 * Handles the time-challenge view. InitView shows the countdown, player icon, star rank, refresh
 * count, loot and top strip, hides the AI PVP panel, and enables bg_screen_ban at the end of the
 * frame; finishing hides it again. Each elimination attempt shows the countdown's bonus time
 * unless it is near zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ViewGameModeTimeChallenge : ViewGameMode
{
	public DobbleGameModeTimeChallenge dobbleGameModeTimeChallenge;

	public override void InitView()
	{
		base.InitView();
		if (this.dobbleGameMode.currentGameMode == EGameMode.TIME_CHALLENGE)
		{
			this.dobbleGameModeTimeChallenge = (this.dobbleGameMode as DobbleGameModeTimeChallenge);
		}
		else
		{
			Debug.LogError("wrong type of DobbleGameMode");
		}
		// The scoreboard appears only when the battle has a positive oneStarScore.
		this.uiGamePlayControl.uiScoreBoard.SetActiveOrNot(BattleManager.Instance.battleData.oneStarScore > 0);
		this.uiGamePlayControl.uiCountdown.gameObject.SetActive(true);
		this.uiGamePlayControl.uiCountdown.SetTimeCountDowner(this.dobbleGameModeTimeChallenge.timeCountDowner);
		this.uiGamePlayControl.uiPlayerIcon.InitPlayerInfo();
		this.uiGamePlayControl.uiStarRankBar.gameObject.SetActive(true);
		this.uiGamePlayControl.uiStarRankBar.SetStarRank(this.dobbleGameModeTimeChallenge.starRank);
		this.uiGamePlayControl.uiRefreshCardBut.SetRefreshTimes(BattleManager.Instance.battleData.refreshNumber);
		this.uiGamePlayControl.uiLoot.gameObject.SetActive(true);
		this.uiGamePlayControl.uiLoot.GenerateLootItem(BattleManager.Instance.battleData.extraGoalDic);
		this.uiGamePlayControl.uiPanelAiPVP.gameObject.SetActive(false);
		this.uiGamePlayControl.imgTopRect.gameObject.SetActive(true);
		base.StartCoroutine(this.DelayInitUI());
	}

	/// <summary>
	/// Yields WaitForEndOfFrame, so bg_screen_ban turns on after the current frame rather than
	/// during InitView.
	/// </summary>
	private IEnumerator DelayInitUI()
	{
		yield return new WaitForEndOfFrame();
		this.uiGamePlayControl.bg_screen_ban.gameObject.SetActive(true);
		yield break;
	}

	public override void FinishViewGameMode()
	{
		base.FinishViewGameMode();
		this.uiGamePlayControl.bg_screen_ban.gameObject.SetActive(false);
	}

	private void ShowSurvivalTime()
	{
		// A bonus within float tolerance of zero is skipped.
		if (Mathf.Approximately(this.dobbleGameModeTimeChallenge.timeCountDowner.bonusTime, 0f))
		{
			return;
		}
		this.uiGamePlayControl.ShowSurvivalIncrement(this.dobbleGameModeTimeChallenge.timeCountDowner.bonusTime);
	}

	public override void TryToEliminateSymbol(bool isSuccess)
	{
		this.ShowSurvivalTime();
	}
}
