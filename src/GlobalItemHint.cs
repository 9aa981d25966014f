/*
 * Base behaviour for a popup hint. Enabling it marks it busy. ShowAnimate slides it up to
 * end_position and then fades it out. Disabling cancels both tweens and marks it free again.
 */
using UnityEngine;

public class GlobalItemHint : MonoBehaviour
{
    protected int leanTweenID_1;
    protected int leanTweenID_2;

    public bool isAvailable = true;
    public bool isAside;

    protected readonly Vector3 start_position = new Vector3(0, -275, 0);
    protected readonly Vector3 end_position = new Vector3(0, -125, 0);

    private void OnEnable()
    {
        isAvailable = false;
    }

    private void OnDisable()
    {
        LeanTween.cancel(leanTweenID_1);
        LeanTween.cancel(leanTweenID_2);

        // Reset runs after both tweens are cancelled, so defaults are restored while no tween is
        // still writing to the object.
        Reset();
    }

    protected virtual void Reset()
    {
        isAside = false;
        isAvailable = true;
    }

    protected void ShowAnimate(CanvasGroup canvasGroup, RectTransform rct, float popUpTime, float duration, float fadeOutTime)
    {
        leanTweenID_1 = LeanTween
            .move(rct, end_position, popUpTime)
            .setEase(LeanTweenType.easeOutBack)
            .setOnComplete(() => 
            {
                // The fade starts only once the slide completes, then waits duration seconds
                // before taking the group's alpha to zero.
                leanTweenID_2 = LeanTween.alphaCanvas(canvasGroup, 0.0f, fadeOutTime).setDelay(duration).uniqueId;
            })
            .uniqueId;
    }
}
