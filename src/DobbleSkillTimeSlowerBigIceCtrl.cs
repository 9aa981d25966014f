/*
 * Full-screen ice effect whose height follows the screen aspect ratio. It starts its ice and smoke
 * particles, freezes the ice after a delay, or plays out and then stops and hides itself. Delayed
 * steps run as coroutines only when the object is active.
 */
using UnityEngine;
using System.Collections;

public class DobbleSkillTimeSlowerBigIceCtrl : MonoBehaviour
{
    const float yIceScaleMax = 3.2f;
    const float yIceScaleMin = 2.5f;
    const float k1 = 2.9473684f;
    const float b1 = 0.8421054f;

    const float ySmokeScaleMax = 1.0f;
    const float ySmokeScaleMin = 0.68f;
    const float k2 = 1.3473684f;
    const float b2 = -0.07789469f;

    [SerializeField]
    ParticleSystem ice;
    [SerializeField]
    ParticleSystem smoke;

    float xIceScaleMax = 1.6f;
    float xSmokeScaleMax = 1.2f;

    public void AdapteScreen()
    {
        float ratio = (float)Screen.width / (float)Screen.height;
        // A linear fit on width over height: a ratio of 0.5625 gives about 2.5 for the ice, and a
        // ratio of 0.8 gives about 3.2.
        float yIceScale = k1 * ratio + b1;
        ice.gameObject.transform.localScale = new Vector3(xIceScaleMax, yIceScale, 1);
        // The same kind of fit for the smoke: a ratio of 0.5625 gives about 0.68.
        float ySmokeScale = k2 * ratio + b2;
        smoke.gameObject.transform.localScale = new Vector3(xIceScaleMax, ySmokeScale, 1);
    }

    public void Active()
    {
        // Activating first lets the particle systems play and lets later coroutines start.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        ice.Play(true);
        smoke.Play(true);
    }

    /// <summary>
    /// //static
    /// </summary>
    public void PauseIce()
    {
        float time = 0.8f;
        // The pause only happens if the object is active, since Unity cannot start a coroutine on
        // an inactive object; otherwise the call does nothing.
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
        // Plays the ice system without its children, then after 0.6 seconds stops both systems
        // with their children and deactivates the object.
        ice.Play(false);
        float time = 0.6f;
        if (gameObject.activeSelf)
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
