/*
 * Swaps a boss between a normal and a dark animated form for a trick. CastTrick hides the normal
 * form, shows and animates the dark one, and spawns an effect under it. StopTrick plays the dark
 * form's stop animation, and a coroutine restores the normal form half a second later. Both calls
 * do nothing unless both animators are assigned.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIBossInBattle : MonoBehaviour
{
	private const float boss_down_time = 0.5f;

	private UIBossAnimatorCtrl _singgleAnimator;

	private UIBossAnimatorCtrl _darkSinggleAnimator;

	public GameObject root;

	[SerializeField]
	private GameObject singgleVFX;

	private GameObject singgleVFXObj;

	/// <summary>
	/// Assigning runs Idle, so the new animator enters its idle pose without a separate call.
	/// </summary>
	[HideInInspector]
	public UIBossAnimatorCtrl SinggleAnimator
	{
		get
		{
			return this._singgleAnimator;
		}
		set
		{
			this._singgleAnimator = value;
			this.Idle();
		}
	}

	public UIBossAnimatorCtrl DarkSinggleAnimator
	{
		get
		{
			return this._darkSinggleAnimator;
		}
		set
		{
			this._darkSinggleAnimator = value;
		}
	}

	public void Idle()
	{
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.StandToIdle();
		}
	}

	public void Charge()
	{
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.IdleToGrumble();
		}
	}

	public void CastTrick()
	{
		if (!(this._singgleAnimator == null) && !(this._darkSinggleAnimator == null))
		{
			if (this._singgleAnimator != null)
			{
				this._singgleAnimator.gameObject.SetActive(false);
			}
			if (this._darkSinggleAnimator != null)
			{
				this._darkSinggleAnimator.gameObject.SetActive(true);
				this._darkSinggleAnimator.CastTrick();
			}
			// The effect is kept in a field so DelayShowSinggle can destroy it, and it is placed
			// just below the dark form's origin.
			this.singgleVFXObj = UnityEngine.Object.Instantiate<GameObject>(this.singgleVFX);
			this.singgleVFXObj.transform.SetParent(this._darkSinggleAnimator.gameObject.transform);
			this.singgleVFXObj.transform.localPosition = new Vector3(0f, -0.22f, 0f);
		}
	}

	public void StopTrick()
	{
		if (!(this._singgleAnimator == null) && !(this._darkSinggleAnimator == null))
		{
			if (this._darkSinggleAnimator != null)
			{
				this._darkSinggleAnimator.StopTrick();
			}
			base.StartCoroutine(this.DelayShowSinggle());
		}
	}

	private IEnumerator DelayShowSinggle()
	{
		// The wait lets the dark form's stop animation play before that form is hidden.
		yield return new WaitForSeconds(0.5f);
		if (this._darkSinggleAnimator != null)
		{
			UnityEngine.Object.Destroy(this.singgleVFXObj);
			this._darkSinggleAnimator.gameObject.SetActive(false);
		}
		if (this._singgleAnimator != null)
		{
			this._singgleAnimator.gameObject.SetActive(true);
			this.Idle();
		}
		yield break;
	}
}
