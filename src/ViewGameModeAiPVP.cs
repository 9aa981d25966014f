/*
 * Handles the AI PVP view. InitView shows the countdown with warnings, the refresh count, loot and
 * the AI PVP panel, hides the scoreboard and top strips, and turns the panel's parent on two
 * frames later. Each elimination attempt shows the player's bonus time, and finishing turns
 * countdown warnings off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ViewGameModeAiPVP : ViewGameMode
{
	public DobbleGameModeAiPVP dobbleGameModeAiPVP;

	public override void InitView()
	{
		base.InitView();
		// The cast is made only when currentGameMode is AI_PVP. Otherwise an error is logged and
		// the field keeps its previous value, which the following lines still read.
		if (this.dobbleGameMode.currentGameMode == EGameMode.AI_PVP)
		{
			this.dobbleGameModeAiPVP = (this.dobbleGameMode as DobbleGameModeAiPVP);
		}
		else
		{
			Debug.LogError("wrong type of DobbleGameMode");
		}
		this.uiGamePlayControl.uiScoreBoard.SetActiveOrNot(false);
		this.uiGamePlayControl.uiCountdown.gameObject.SetActive(true);
		this.uiGamePlayControl.uiCountdown.SetTimeCountDowner(this.dobbleGameModeAiPVP.timeCountDowner);
		this.uiGamePlayControl.uiCountdown.IsEnableWarning = true;
		this.uiGamePlayControl.uiRefreshCardBut.SetRefreshTimes(BattleManager.Instance.battleData.refreshNumber);
		this.uiGamePlayControl.uiLoot.gameObject.SetActive(true);
		this.uiGamePlayControl.uiLoot.GenerateLootItem(BattleManager.Instance.battleData.extraGoalDic);
		base.StartCoroutine(this.CoroutineSetPanelActive());
		this.uiGamePlayControl.uiPanelAiPVP.gameObject.SetActive(true);
		this.uiGamePlayControl.uiPanelAiPVP.InitAiPVPPanel();
		this.uiGamePlayControl.imgTopRect.gameObject.SetActive(false);
		this.uiGamePlayControl.bg_screen_ban.gameObject.SetActive(false);
	}

	public override void TryToEliminateSymbol(bool isSuccess)
	{
		this.ShowSurvivalTime();
	}

	public void AiTryToEliminateSymbol(bool isSuccess)
	{
	}

	/// <summary>
	/// Waits two frames, then activates the AI PVP panel's parent unless the battle type is
	/// EVENT_DAILY_SOLO.
	/// </summary>
	private IEnumerator CoroutineSetPanelActive()
	{
		yield return null;
		yield return null;
		if (BattleManager.Instance.battleType != EBattleType.EVENT_DAILY_SOLO)
		{
			this.uiGamePlayControl.uiPanelAiPVP.transform.parent.gameObject.SetActive(true);
		}
		yield break;
	}

	/// <summary>
	/// Unlike the base, storyModePannel is shown during the story, and the AI character jumps in
	/// alongside the player's character.
	/// </summary>
	public override void SetIntroStoryDisplay(bool isStory)
	{
		this.uiGamePlayControl.CardContainer.SetActive(!isStory);
		this.uiGamePlayControl.commonPanel.SetActive(!isStory);
		this.uiGamePlayControl.ForeGroundPanel.SetActive(!isStory);
		this.uiGamePlayControl.storyModePannel.SetActive(isStory);
		this.uiGamePlayControl.dobbleCharacterContainer.gameObject.SetActive(!isStory);
		this.uiGamePlayControl.bossCharacterContainer.gameObject.SetActive(!isStory);
		if (!isStory)
		{
			this.uiGamePlayControl.dobbleCharacterContainer.JumpIn();
			BattleManager.Instance.aiController.JumpIn();
		}
		this.uiGamePlayControl.dobbleSkillContainer.SetActive(!isStory);
		bool isActive = BattleManager.Instance.furyModeController.FuryState != EFuryState.FURY_DESTROYED;
		this.uiGamePlayControl.furyModeBar.SetActive(!isStory && isActive);
	}

	private void ShowSurvivalTime()
	{
		// A bonus within float tolerance of zero shows nothing.
		if (Mathf.Approximately(this.dobbleGameModeAiPVP.timeCountDowner.bonusTime, 0f))
		{
			return;
		}
		this.uiGamePlayControl.ShowSurvivalIncrement(this.dobbleGameModeAiPVP.timeCountDowner.bonusTime);
	}

	/// <summary>
	/// Same zero check, applied to the AI's countdown and its own increment display.
	/// </summary>
	private void ShowAiSurvivalTime()
	{
		if (Mathf.Approximately(this.dobbleGameModeAiPVP.aiTimeCountDowner.bonusTime, 0f))
		{
			return;
		}
		this.uiGamePlayControl.ShowAiSurvivalIncrement(this.dobbleGameModeAiPVP.aiTimeCountDowner.bonusTime);
	}

	public override void FinishViewGameMode()
	{
		base.FinishViewGameMode();
		this.uiGamePlayControl.uiCountdown.IsEnableWarning = false;
	}
}
