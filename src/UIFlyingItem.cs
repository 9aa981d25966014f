using UnityEngine;
using UnityEngine.UI;

// A reward icon ("+num") that flies from where it was won to the player's counter, then goes away.
public class UIFlyingItem : MonoBehaviour
{
    public Image imgItem;

    [SerializeField]
    private Text _txtNum;

    public void Flying(Vector3 from, Vector3 to, int num, float time = 1f)
    {
        transform.localScale = Vector3.one;
        FlyingWithoutReset(from, to, num, time);
    }

    public void FlyingWithoutReset(Vector3 from, Vector3 to, int num, float time)
    {
        _txtNum.text = "+" + num;
        transform.position = from;
        // landed: the player bar's counter counts it, showing the profile's value
        LeanTween.move(gameObject, to, time).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
        {
            MonoSingleton<UIManager>.instance.GetUIComponent<UIControlPlayerInfo>("UIFixedPlayerInfo").RefreshPlayerInfo();
            Destroy(gameObject);
        });
    }
}
