/*
 * Switches an Animator between awake and asleep states. While it is awake and no tutorial is
 * running, Update adds frame time and calls Sleep once the total passes ten seconds. RefreshTime
 * restarts that count, and disabling the object also resets it. AwakeSuddenly acts only when it is
 * asleep: it sets the animator flags and reports one wake to the daily mission controller. The
 * list it passes to the controller is then given to the task message, which is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBigDobbleController : MonoBehaviour {

	[SerializeField]
	private Animator animator;
	
	private const float targetTime = 10f;
	private float timeCounter = 0;

	private bool isAwake = true;

	public bool IsAwake{
		get{
			return isAwake;
		}
	}

	void Update()
	{
		if(isAwake == true)
		{	
			if(MonoSingleton<TutorialManager>.instance.IsInTutorial == false)
			{
				timeCounter += Time.deltaTime;
				// The test is strict, so Sleep runs on the first frame past ten seconds, and its
				// RefreshTime call restarts the count from zero.
				if(timeCounter > targetTime)
					Sleep();
			}
		}
	}

	void OnDisable()
	{
		timeCounter = 0;
	}

	public void AlwaysAwake(bool isAlwaysAwake)
	{
		animator.SetBool("isAlwaysAwake",isAlwaysAwake);
		animator.SetBool("AwakeSuddenly",false);
		// The object is marked awake whatever the argument, and only the animator flag follows it.
		isAwake = true;
	}

	public void Sleep()
	{
        animator.SetBool("AwakeSuddenly", false);
        animator.SetBool("isAlwaysAwake", false);
		isAwake = false;
		RefreshTime();
	}
	
	public void RefreshTime()
	{
		timeCounter = 0;
		animator.SetBool("AwakeSuddenly",false);
	}

	public void AwakeSuddenly()
	{
		if(isAwake == false)
		{
			animator.SetBool("AwakeSuddenly",true);
			animator.SetBool("isAlwaysAwake", true);
			isAwake = true;
		
		
			List<string> dailyMissionIDList = new List<string>();
			
			MonoSingleton<DailyMissonController>.instance.UpdateMission(EMissionType.wake_dobble_x_time,
			                                                            DailyMissonController.ECompareType.None,0,"-1", 1,dailyMissionIDList, true);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.SetDailyMission(dailyMissionIDList);
			MonoSingleton<TournamentController>.instance.uiControlTaskMessage.OnShow();
		}
	}
}
