/*
 * Places a red image vertically around a fixed 960 height from a 0–1 value, and on reset fades it
 * out before returning it to its starting offset. While the 0.4-second fade runs, isReseting makes
 * UpdateDanger do nothing, so the completion callback sets the final position and restores full
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class AIDangerTopRed : MonoBehaviour
{
    #region Editor

    private const float screen_height = 960f;
    [SerializeField]private Image _ImgRedPic;
    [SerializeField]
    private RectTransform _Rct;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    private Vector3 tempLocalPosition = new Vector3 (0, 0, 0);
    private float half_pic_height;
    private bool isReseting = false;
    private int tweenID = -1;
    private bool isAlphaTween = false;


    #endregion

    public void Init()
    {
        half_pic_height = _Rct.sizeDelta.y/2;
        tempLocalPosition.y = screen_height + half_pic_height;
        _Rct.localPosition = tempLocalPosition;
    }
    public void UpdateDanger(float miu)
    {
        if(!isReseting)
        {
            // Mathf.Lerp clamps miu, so 0 gives 960 minus half the height, and 1 or more gives 960
            // plus half, the Init position.
            tempLocalPosition.y = screen_height + Mathf.Lerp(-half_pic_height, half_pic_height, miu);
            _Rct.localPosition = tempLocalPosition;
        }
    }

    public void ResetDangerTopRed()
    {
        isReseting = true;
        LeanTween.alphaCanvas(_canvasGroup, 0.0f, 0.4f).setOnComplete(ResetAnimation);
    }

    void ResetAnimation()
    {
        tempLocalPosition.y = screen_height + half_pic_height;
        _Rct.localPosition = tempLocalPosition;
        _canvasGroup.alpha = 1;
        isReseting = false;
        isAlphaTween = false;
    }
}
