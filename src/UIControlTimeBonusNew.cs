/*
 * Drives the pop-in animation for a time-bonus icon and its text, and colours the outline and
 * countdown digits according to whether the bonus is the AI's. ShowTimeBonus first calls InitUI to
 * reset positions, scales and alpha, then runs two tweens side by side. UpdateCD and ResetCDColor
 * are called separately to keep the countdown text and colours in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlTimeBonusNew : MonoBehaviour {
    [SerializeField] private GameObject goTimeBonus;
    [SerializeField] private GameObject goTimeBonusIcon;
    [SerializeField] private GameObject goTimeBonusText;
    [SerializeField] private Text txtTime;
    [SerializeField] private GameObject goTextLayout;
    [SerializeField] private CanvasGroup cgTextLayout;
    [SerializeField] private Outline outlineTimeBonus;

    private float scaleTime = 0.8f;
    private float fadeOutTime = 0.5f;
    private float flyTime = 0.5f;

    private Color fontColor = new Color(0.21f, 0.07f, 0.6f);
    private Color outlineColor = new Color(0.98f, 0.8f, 0.03f);
    private Color outlineColorAI = new Color(0.96f, 0.1f, 0.1f);
    
    /// <summary>
    /// Puts every animated element back to its start state (icon at local x = -120, zero scale,
    /// full alpha, text hidden), so each ShowTimeBonus call replays the same animation. The isAI
    /// argument does not affect the result here.
    /// </summary>
    private void InitUI(bool isAI) {
        var _timeIcon = MonoSingleton<ResourceManager>.instance.GetAsset<SpriteSet>("PowerIcon", true, true);
        goTimeBonusIcon.GetComponent<Image>().sprite = _timeIcon["common_power_icon_02"];
        goTimeBonus.transform.localPosition = new Vector3(-120f, 0f, 0f);
        goTimeBonus.transform.localScale = Vector3.zero;
        txtTime.gameObject.SetActive(false);
        goTimeBonusIcon.SetActive(true);
        LeanTween.alpha(goTimeBonusIcon, 1f, 0f);
        goTextLayout.transform.localScale = Vector3.zero;
        cgTextLayout.alpha = 1f;
    }

    public void ShowTimeBonus(bool isAI) {
        InitUI(isAI);
        // The text layout pops in with an overshoot over scaleTime (0.8 s) and then fades to
        // transparent over fadeOutTime (0.5 s), so it is gone about 1.3 s after the call.
        LeanTween.scale(goTextLayout, Vector3.one, scaleTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
            LeanTween.alphaCanvas(cgTextLayout, 0f, fadeOutTime);
        });
        
        LeanTween.scale(goTimeBonus, Vector3.one, scaleTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() => {
            // The target is looked up by name only once the pop-in finishes, so it uses the bar's
            // position at that moment. Without an object named "TimeScoreBar", the move call has
            // nothing to read a position from.
            var _skillpoint = GameObject.Find("TimeScoreBar");
            LeanTween.move(goTimeBonus, _skillpoint.transform.position, flyTime).setOnComplete(() => {
                goTimeBonusIcon.SetActive(false);
                txtTime.text = "0";
            });
        });
    }

    /// <summary>
    /// Writes the number first, then, on reaching 1, hides both the text and this whole object. No
    /// other value hides anything.
    /// </summary>
    public void UpdateCD(int timeNum) {
        txtTime.text = timeNum.ToString();
        if (timeNum == 1) {
            txtTime.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the same outline colour to this bonus and to the countdown digits, so the two always
    /// match: the AI colour when isAI is true, otherwise the player colour.
    /// </summary>
    public void ResetCDColor(bool isAI) {
        if (isAI) {
            outlineTimeBonus.effectColor = outlineColorAI;
            UIManagerForBattle.Instance.uiGamePlayControl.uiCountdown.SetCDNumberColor(fontColor, outlineColorAI);
        } else {
            outlineTimeBonus.effectColor = outlineColor;
            UIManagerForBattle.Instance.uiGamePlayControl.uiCountdown.SetCDNumberColor(fontColor, outlineColor);
        }
    }
}
