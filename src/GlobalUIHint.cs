using UnityEngine;

// Short hints shown over the screen for a while: a text, a picture or a combo badge.
public class GlobalUIHint : MonoSingleton<GlobalUIHint>
{
    public enum EHintTextPos
    {
        CENTER,
    }

    public bool isInit;

    // The hint on screen now (null when none) and the time it leaves.
    public string curTextHint;
    public Sprite curImageHint;
    private float _hideTime;

    // The text hints' own display, shown while a hint lasts.
    [SerializeField]
    private GlobalTextHint _textHint;

    private void Awake()
    {
        isInit = true;
        _textHint.gameObject.SetActive(false);
    }

    private void Update()
    {
        if ((curTextHint != null || curImageHint != null) && Time.unscaledTime >= _hideTime)
        {
            HideCurTextHint();
        }
    }

    public void ShowTextHint(string text, float show_time = 1f, int count = 1, EHintTextPos pos = EHintTextPos.CENTER, float fadeIn = 0.3f, float fadeOut = 0.5f, bool inBattle = false)
    {
        ShowTextHint(text, Color.white, show_time, count, pos, fadeIn, fadeOut, inBattle, false, 0);
    }

    public void ShowTextHint(string text, Color color, float show_time, int count, EHintTextPos pos, float fadeIn, float fadeOut, bool inBattle, bool bold, int fontSize)
    {
        curTextHint = text;
        curImageHint = null;
        _hideTime = Time.unscaledTime + fadeIn + show_time + fadeOut;
        // a new hint takes the place of the one shown (its tweens end)
        _textHint.gameObject.SetActive(false);
        _textHint.gameObject.SetActive(true);
        if (fontSize > 0)
        {
            _textHint.ShowTextHint(text, fadeIn, show_time, fadeOut, color, fontSize);
        }
        else
        {
            _textHint.ShowTextHint(text, fadeIn, show_time, fadeOut);
        }
    }

    public void ShowImageHint(Sprite sprite, Vector2 size, float duration, float fadeIn, float fadeOut, bool inBattle)
    {
        curTextHint = null;
        curImageHint = sprite;
        _hideTime = Time.unscaledTime + fadeIn + duration + fadeOut;
        _textHint.gameObject.SetActive(false);
    }

    public void ShowComboHint(EComboHintType type, Sprite sprite, EHintTextPos pos, float fadeIn, float stay, float fadeOut, int comboLeft, bool inBattle)
    {
        ShowImageHint(sprite, Vector2.zero, stay, fadeIn, fadeOut, inBattle);
    }

    public void HideCurTextHint()
    {
        curTextHint = null;
        curImageHint = null;
        _textHint.gameObject.SetActive(false);
    }
}
