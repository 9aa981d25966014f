/*
 * Text version of the popup hint. Callers may adjust the background, font size or height, then
 * call ShowTextHint. That restores full opacity, sets the text and places the hint at
 * start_position before the inherited slide and fade. Disabling runs the overridden Reset, which
 * puts the text, font, colour, background size and scale back to fixed defaults.
 */
using UnityEngine;
using UnityEngine.UI;

public class GlobalTextHint : GlobalItemHint
{
    [SerializeField]
    private Image hintBackground;

    [SerializeField]
    private Text hint;

    [SerializeField]
    private CanvasGroup canvasGroup;

    public bool IsShowBg
    {
        set
        {
            hintBackground.enabled = value;
        }
    }

    public int TxtSize
    {
        set
        {
            hint.fontSize = value;
        }
    }

    public void SetLine(int line = 1)
    {
        RectTransform rect = hintBackground.GetComponent<RectTransform>();

        if (rect != null)
        {
            float height = rect.sizeDelta.y;
            rect.sizeDelta = new Vector2(1008, height + (line - 1) * 75);
        }
    }

    public void ShowTextHint(string text, float popUpTime, float duration, float fadeOutTime)
    {
        // Alpha is set back to 1 because a previous fade leaves the group at 0.
        canvasGroup.alpha = 1.0f;
        hint.text = text;

        RectTransform rct = gameObject.GetComponent<RectTransform>();

        rct.anchoredPosition = start_position;
        ShowAnimate(canvasGroup, rct, popUpTime, duration, fadeOutTime);
    }

    public void ShowTextHint(
        string text, float popUpTime, float duration, float fadeOutTime, Color textColor, int textSize = 120)
    {
        canvasGroup.alpha = 1.0f;
        hint.text = text;
        hint.fontSize = textSize;
        // The best-fit ceiling follows the requested size, so best-fit sizing cannot grow the text
        // past it.
        hint.resizeTextMaxSize = textSize;
        hint.color = textColor;

        RectTransform rct = gameObject.GetComponent<RectTransform>();

        rct.anchoredPosition = start_position;
        ShowAnimate(canvasGroup, rct, popUpTime, duration, fadeOutTime);
    }

    protected override void Reset()
    {
        base.Reset();

        hint.text = null;
        hint.fontSize = 72;
        hint.resizeTextMaxSize = 72;
        hint.color = new Color(0, 1, 0.6f);

        hintBackground.enabled = true;
        RectTransform rect = hintBackground.GetComponent<RectTransform>();

        if (rect != null)
        {
            // This width of 1086 differs from the 1008 that SetLine uses.
            rect.sizeDelta = new Vector2(1086, 82);
            rect.localPosition = Vector3.zero;
        }

        canvasGroup.alpha = 1.0f;

        gameObject.transform.localScale = Vector3.one;
    }

    public override string ToString()
    {
        return "Text Hint: " + hint.text;
    }
}
