/*
 * Runs the battle-start countdown: Play blocks input through GlobleStateController, shows the
 * object, fires the Animator's Start trigger and starts the countdown music; Setting restores
 * input and hides the object again.
 */
using UnityEngine;

public class BattleStartCountdown : MonoBehaviour {

	[SerializeField]
	private Animator animator;

	public bool isPlaying;

	[SerializeField]
	private UIDobbleInBattle uiDobbleInBattle;

	public void Play()
	{
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.DISABLE_INPUT;
		isPlaying = true;
		gameObject.SetActive (true);
		animator.SetTrigger("Start");
		AudioManager.Instance.PlayBGM ("m_ingame_countdown", 1,false,true);

	}
	/// <summary>
	/// Only clears the flag; the animation, the music and the input lock are left as they are.
	/// </summary>
	public void Stop(){
		isPlaying = false;
	}

	public void Setting()
	{
		MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
		gameObject.SetActive (false);
	}
	public void PlayAudio321(){
		AudioManager.Instance.PlaySFX ("SFX_Start_Time_321", 1f, false);
	}
	public void PlayAudioGo(){
		AudioManager.Instance.PlaySFX ("SFX_Start_Time_Go", 1f, false);
	}
}
