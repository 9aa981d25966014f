/*
 * Shows timed speech and combo bubbles during battle. TapMeBubble delays the tap-me hint by
 * tapMeTimer through a coroutine started by name, so that hiding can cancel it by the same name
 * before it fires. ComboCountBubble shows the combo count for comboTimer seconds.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class BubbleManager : MonoSingleton<BubbleManager> {

	[SerializeField]
	private float comboTimer;

	[SerializeField]
	private float tapMeTimer;

	[SerializeField]
	private GameObject go_combo;

	public TextMeshPro tmp;

	public void TapMeBubble(bool isShow)
	{
		if (isShow) 
		{
			// No hint is shown once the elimination step has reached the configured limit; for
			// example, a limit of 3 and a step of 3 skips it.
			if(GameConfig.GetValue<int>("NoTapMePopupAfterXMatches") <= BattleManager.Instance.gameResult.gameplayEliminationStep)
			{
				return;
			}
			StartCoroutine ("TapBubble",tapMeTimer);
		} 
		else 
		{
			StopCoroutine ("TapBubble");
			MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.uiDobbleCharacter.HideDialog ();
		}
	}

	public void ComboCountBubble(int count)
	{
		StartCoroutine(ComboBubble(comboTimer,count));
	}

	IEnumerator TapBubble(float timer)
	{
		yield return new WaitForSeconds(timer);
		MonoSingleton<DobbleInBattle>.instance.uidobbleInBattle.uiDobbleCharacter.ShowTextDialog(LocalizationManager.Get("LOC_TUTORIAL_LEVEL3_TAPME"),false);

	}

	IEnumerator ComboBubble(float timer,int count)
	{
		go_combo.SetActive (true);
		this.tmp.text = count.ToString ();
		yield return new WaitForSeconds(timer);
		go_combo.SetActive (false);
	}
}
