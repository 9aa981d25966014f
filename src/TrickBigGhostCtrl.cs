using UnityEngine;

//the big ghost shown over a card when a dobble's trick is cast
public class TrickBigGhostCtrl : MonoBehaviour
{
    public void SetSize(float size)
    {
        transform.localScale = transform.localScale * size;
    }
}
