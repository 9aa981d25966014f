using UnityEngine;

//on a dobble's skeleton: plays its animations
public class UIDobbleAnimatorCtrl : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void Play(string trigger)
    {
        animator.SetTrigger(trigger);
    }

    public void Win()
    {
        Play("Win");
    }
}
