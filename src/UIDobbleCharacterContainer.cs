using UnityEngine;

// Where the player's dobble stands in battle; it jumps in when the cards appear.
public class UIDobbleCharacterContainer : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void JumpIn()
    {
        animator.SetTrigger("JumpIn");
    }
}
