/*
 * Smaller ice effect with the same show, pause and disappear sequence, plus a setter for the ice
 * particle size.
 */
using UnityEngine;
using System.Collections;

public class DobbleSkillTimeSlowerIceCtrl : MonoBehaviour {
    public ParticleSystem ice;
    public ParticleSystem smoke;

    public void Active()
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        ice.Play(true);
        smoke.Play(true);
    }

    public void SetParticleSize(float size)
    {
        // Changes the start size of the ice system only; the smoke keeps its own size.
        ice.startSize = size;
    }

    /// <summary>
    /// //static
    /// </summary>
    public void PauseIce()
    {

        float time = 0.8f;
        // A 0.8-second delay before freezing the ice; skipped if the object is inactive, since no
        // coroutine can start then.
        if(gameObject.activeSelf)
            StartCoroutine(CoroutinePauseIce(time));
    }

    private IEnumerator CoroutinePauseIce(float time)
    {
        yield return new WaitForSeconds(time);
        ice.Pause();
    }


    /// <summary>
    /// //disappear
    /// </summary>
    public void Disappear()
    {
        ice.Play(false);
        float time = 0.6f;
        // The 0.6-second delay lets the ice play on before both systems are stopped and the object
        // is deactivated.
        if(gameObject.activeSelf)
            StartCoroutine(CoroutineDisappearSmoke(time));
    }

    private IEnumerator CoroutineDisappearSmoke(float time)
    {
        yield return new WaitForSeconds(time);
        smoke.Stop(true);
        ice.Stop(true);
        gameObject.SetActive(false);
    }
}
