/*
 * Moves a ring effect to a world position at unit scale.
 */
using UnityEngine;

public class DobbleSkillLinkRingCtrl : MonoBehaviour {

    public void GenerateRing(Vector3 position)
    {
        gameObject.transform.position = position;
        gameObject.transform.localScale = Vector3.one;
    }
}
