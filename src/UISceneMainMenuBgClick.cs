/*
 * Handles clicks on the main-menu background. If a UIBigDobbleController is assigned, a click
 * while it is awake refreshes its timer; otherwise it plays the button sound and wakes it. Without
 * an assigned controller, clicks do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UISceneMainMenuBgClick : MonoBehaviour, IPointerClickHandler
{
    public UIBigDobbleController bigDobble;

    public void OnPointerClick(PointerEventData eventData)
    {
        if(bigDobble != null)
        {
            if(bigDobble.IsAwake)
            {
                bigDobble.RefreshTime();
            }
            else
            {
                AudioManager.Instance.PlaySFX("SFX_Button", 1);

                bigDobble.AwakeSuddenly();
            }
        }
    }
}
