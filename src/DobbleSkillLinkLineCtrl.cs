/*
 * Draws a particle line between two points by placing the object at the start and rotating it
 * towards the end. The line and glow particle stretches then grow from zero to full length over
 * drawLineTime seconds.
 */
using UnityEngine;
using System.Collections;

public class DobbleSkillLinkLineCtrl : MonoBehaviour {
    private const float drawLineTime = 0.1f;
    [SerializeField]
    private ParticleSystem line;
    [SerializeField]
    private ParticleSystem glow;


    public float DrawLineTime
    {
        get
        {
            return DobbleSkillLinkLineCtrl.drawLineTime;
        }
    }

    public void GenerateLine(Vector3 start, Vector3 end)
    {
        gameObject.transform.position = start;
        gameObject.transform.localScale = Vector3.one;

        float deltaY = end.y - start.y;
        float deltaX = end.x - start.x;
        float deltaLength = Vector3.Distance(start, end);
        // atan2 of the delta in degrees plus 90: a line from (0,0) to (0,2) gives 90 + 90 = 180.
        float angle = (Mathf.Atan2(deltaY, deltaX) * 180) / Mathf.PI + 90;
        // Rotate adds this angle to whatever rotation the object already has.
        gameObject.transform.Rotate(Vector3.right, angle);


        ParticleSystemRenderer psr;
        float startSize;
        psr = line.GetComponent<ParticleSystemRenderer>();
        startSize = line.startSize;
        psr.lengthScale = 0;
        // The stretch target is distance over particle size: a length of 3 with startSize 0.5
        // gives a lengthScale of 6.
        StartCoroutine(DrawLine(psr, deltaLength / startSize));

        psr = glow.GetComponent<ParticleSystemRenderer>();
        startSize = glow.startSize;
        psr.lengthScale = 0;
        StartCoroutine(DrawLine(psr, deltaLength / startSize));

    }

    private IEnumerator DrawLine(ParticleSystemRenderer psr, float lengthScale)
    {
        float time = 0;
        while (time <= drawLineTime)
        {
            time += Time.deltaTime;
            // Mathf.Lerp clamps its t at 1, so the last frame, where time passes drawLineTime,
            // sets the full length.
            psr.lengthScale = Mathf.Lerp(0, lengthScale, time / drawLineTime);
            yield return null;
        }
    }

    public void Destroy()
    {
    }
}
