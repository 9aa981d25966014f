/*
 * Base view for a game mode. On Awake it takes the DobbleGameMode on the same GameObject and the
 * shared gameplay UI, then hides the gameplay elements. InitView loads the battle's UI data before
 * configuring the UI, and subclasses override the virtual hooks for each mode.
 */
using UnityEngine;

public class ViewGameMode : MonoBehaviour
{
	public DobbleGameMode dobbleGameMode;

	protected UIGamePlayControl uiGamePlayControl;

	private void Awake()
	{
		this.dobbleGameMode = base.gameObject.GetComponent<DobbleGameMode>();
		this.uiGamePlayControl = UIManagerForBattle.Instance.uiGamePlayControl;
		this.uiGamePlayControl.DeactiveGameplayElements();
	}

	public virtual void InitView()
	{
		this.uiGamePlayControl.SetBattleSessionUiData(BattleManager.Instance.battleData.battleUiData);
		this.uiGamePlayControl.ConfigUI();
	}

	/// <summary>
	/// Each listed element takes the opposite of isStory, so a story hides them all. The fury bar
	/// additionally needs FuryState not to be FURY_DESTROYED.
	/// </summary>
	public virtual void SetIntroStoryDisplay(bool isStory)
	{
		this.uiGamePlayControl.CardContainer.SetActive(!isStory);
		this.uiGamePlayControl.commonPanel.SetActive(!isStory);
		this.uiGamePlayControl.ForeGroundPanel.SetActive(!isStory);
		this.uiGamePlayControl.storyModePannel.SetActive(!isStory);
		this.uiGamePlayControl.dobbleCharacterContainer.gameObject.SetActive(!isStory);
		this.uiGamePlayControl.bossCharacterContainer.gameObject.SetActive(!isStory);
		if (!isStory)
		{
			this.uiGamePlayControl.dobbleCharacterContainer.JumpIn();
		}
		this.uiGamePlayControl.dobbleSkillContainer.SetActive(!isStory);
		bool isActive = BattleManager.Instance.furyModeController.FuryState != EFuryState.FURY_DESTROYED;
		this.uiGamePlayControl.furyModeBar.SetActive(!isStory && isActive);
	}

	public virtual void TryToEliminateSymbol(bool isSuccess)
	{
	}

	public virtual void FinishViewGameMode()
	{
	}

	public virtual void FinishGameUIConfig()
	{
		this.uiGamePlayControl.FinishGameUIConfig();
	}
}
