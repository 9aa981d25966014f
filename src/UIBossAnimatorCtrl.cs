/*
 * Wraps an Animator with named boss animation steps. Each call is skipped while no Animator is
 * assigned. CastTrick and StopTrick set the same two flags in opposite directions before firing
 * their own trigger.
 */
using UnityEngine;

public class UIBossAnimatorCtrl : MonoBehaviour
{
	public Animator animator;

	public void StandToIdle()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("stand_idle1", true);
		}
	}

	public void IdleToGrumble()
	{
		if (this.animator != null)
		{
			this.animator.SetTrigger("idle1_grumble");
		}
	}

	public void CastTrick()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("release", true);
			this.animator.SetBool("releasing", true);
			this.animator.SetTrigger("release_float");
		}
	}

	public void StopTrick()
	{
		if (this.animator != null)
		{
			this.animator.SetBool("release", false);
			this.animator.SetBool("releasing", false);
			this.animator.SetTrigger("release_down");
		}
	}
}
