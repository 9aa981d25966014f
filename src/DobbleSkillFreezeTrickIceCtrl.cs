/*
 * Plays a freeze ice effect whose timeline is stretched to a given duration and then hides the
 * object; DestroyIce cuts it short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DobbleSkillFreezeTrickIceCtrl : MonoBehaviour
{

    private const float pause_time = 1.23f;

    public ParticleSystem ice;
    public ParticleSystem smoke;
    public ParticleSystem smoke1;
    public ParticleSystem particle;

    public void Play(float time)
    {
        ice.Play(true);

        StartCoroutine(DelayDestroy(time));
    }

    public void DestroyIce()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Holds the ice frozen from 1.23 s, resumes it at time - 0.77 s and stops it at time s. The
    /// object is hidden one second later. With time 5: pause at 1.23, resume at 4.23, stop at 5.0,
    /// hide at 6.0.
    /// </summary>
    private IEnumerator DelayDestroy(float time)
    {
        yield return new WaitForSeconds(pause_time);
        // Passing false pauses only the ice system itself, not its children.
        ice.Pause(false);
        yield return new WaitForSeconds(time - 2);
        ice.Play(true);
        yield return new WaitForSeconds(0.77f);
        ice.Stop(true);

        yield return new WaitForSeconds(1);

        gameObject.SetActive(false);
    }
}
