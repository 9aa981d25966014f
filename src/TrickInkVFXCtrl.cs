/*
 * Plays an ink splash and removes itself afterwards. Play starts the effect and a coroutine that
 * freezes the ink particles, resumes them near the end and then destroys the object.
 */
using UnityEngine;
using System.Collections;


public class TrickInkVFXCtrl : MonoBehaviour {
    const float pause_time = 2.5f;
    const float vanish_time = 4.0f;

    [SerializeField]
    private ParticleSystem effect;
    [SerializeField]
    private ParticleSystem ink;

   

    public void Play(float time)
    {
        
        effect.Play(true);
        StartCoroutine(DelayDestroy(time));
        
    }

    /// <summary>
    /// For a totalTime of 10, the ink pauses at 2.5 s, resumes 3.5 s later at 6 s (10 - 4 - 2.5),
    /// and the object is destroyed at 11 s; below 6.5 the middle wait is zero or negative.
    /// </summary>
    IEnumerator DelayDestroy(float totalTime)
    {
        yield return new WaitForSeconds(pause_time);
        ink.Pause(false);
        
        yield return new WaitForSeconds(totalTime - vanish_time - pause_time);
        ink.Play(true);

        yield return new WaitForSeconds(5f);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 这个方法用于调整墨水的大小，注意不能不能同时对effect进行调整
    /// 不然他们的材质会变形(大概是buffer的缘故)
    /// </summary>
    /// <param name="ratio"></param>
    public void SetScale(float ratio)
    {
        ink.startSize *= ratio;
        // Only the ink is scaled: start size and local y position are multiplied, while
        // velocityScale is set outright, so ratio 0.45 gives 360.
        ink.gameObject.transform.localPosition = new Vector3(ink.gameObject.transform.localPosition.x,ink.gameObject.transform.localPosition.y * ratio,ink.gameObject.transform.localPosition.z);
        var main = ink.GetComponent<ParticleSystemRenderer>();
        main.velocityScale = 800 * ratio;
    }

    
}
