/*
 * Handles the step-by-step view. InitView shows the scoreboard, step counter, star rank, refresh
 * count and loot, and each elimination attempt shows the step counter's survivalStep.
 */
using UnityEngine;

public class ViewGameModeStepByStep : ViewGameMode
{
	public DobbleGameModeStepByStep dobbleGameModeStepByStep;

	public override void InitView()
	{
		base.InitView();
		if (this.dobbleGameMode.currentGameMode == EGameMode.STEP_BY_STEP)
		{
			this.dobbleGameModeStepByStep = (this.dobbleGameMode as DobbleGameModeStepByStep);
		}
		else
		{
			Debug.LogError("wrong type of DobbleGameMode");
		}
		this.uiGamePlayControl.uiScoreBoard.SetActiveOrNot(true);
		this.uiGamePlayControl.uiStep.gameObject.SetActive(true);
		this.uiGamePlayControl.uiStep.SetGameStepCounter(this.dobbleGameModeStepByStep.gameStepCounter);
		this.uiGamePlayControl.uiStarRankBar.gameObject.SetActive(true);
		this.uiGamePlayControl.uiStarRankBar.SetStarRank(this.dobbleGameModeStepByStep.starRank);
		this.uiGamePlayControl.uiRefreshCardBut.SetRefreshTimes(BattleManager.Instance.battleData.refreshNumber);
		this.uiGamePlayControl.uiLoot.gameObject.SetActive(true);
		this.uiGamePlayControl.uiLoot.GenerateLootItem(BattleManager.Instance.battleData.extraGoalDic);
	}

	private void ShowSurvivalStep()
	{
		// Unlike the time modes there is no zero check: survivalStep is shown as a float whatever
		// its value, and isSuccess plays no part.
		this.uiGamePlayControl.ShowSurvivalIncrement((float)this.dobbleGameModeStepByStep.gameStepCounter.survivalStep);
	}

	public override void TryToEliminateSymbol(bool isSuccess)
	{
		this.ShowSurvivalStep();
	}
}
