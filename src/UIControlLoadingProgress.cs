/*
 * Animates a loading bar and a status message with cycling trailing dots. The bar is drawn by
 * shrinking a mask from the width it had at Awake down to zero as progress runs from 0 to 1. The
 * progress setter jumps at once, while UpdateProgress only sets a target that Update approaches at
 * progressSpeed per second.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIControlLoadingProgress : MonoBehaviour
{
    [SerializeField]
    private Text _txtMessage;
    [SerializeField]
    private RectTransform _rtfMessage;
    [SerializeField]
    private RectTransform _rtfProgressMask;
    [SerializeField]
    private RectTransform _rtfProgressBg;
    [SerializeField]
    private RectTransform _rtfProgressBar;

    private int _dotIndex;
    private float _lastUpdateTime;
    private string _message = string.Empty;
    /// <summary>
    /// Each dot tick uses the next format, which gives zero to three dots and then wraps around.
    /// </summary>
    private string[] _messageFormats = new string[] { "{0}", "{0}.", "{0}..", "{0}..." };
    private float _progressSpeed = 0.5f;
    private float _progress;
    private float _targetValue;
    private float _progressMaskWidth;

    private string message
    {
        get { return _message; }
        set { _message = value; }
    }

    public float progressSpeed
    {
        get { return _progressSpeed; }
        set { _progressSpeed = value; }
    }

    /// <summary>
    /// Works in whole percent: the setter caps at 100 and snaps both current and target, so 150
    /// becomes 1.0; the getter truncates, so 0.257 reads as 25.
    /// </summary>
    public int progress
    {
        get { return (int)(_progress  * 100); }
        set
        {
            _progress    = Mathf.Min(value / 100f, 1f);
            _targetValue = _progress;
            RefreshProgressBarSize(_progress);
        }
    }

    private bool messageVisible
    {
        get { return _txtMessage.gameObject.activeSelf; }
        set { _txtMessage.gameObject.SetActive(value); }
    }

    void Awake()
    {
        _progress          = 0;
        // Records the mask's authored width once, as the 0% width that every later
        // RefreshProgressBarSize lerps from.
        _progressMaskWidth = _rtfProgressMask.sizeDelta.x;
        RefreshProgressBarSize(_progress);
    }

    /// <summary>
    /// Requests the glyphs into the font texture at this size, so their info is available, then
    /// sums each glyph's advance and truncates the total.
    /// </summary>
    private int CalculateMessageWidth(int size, Font font, string message)
    {
        var faceSize = size;
        var text     = message;
        font.RequestCharactersInTexture(text, faceSize, FontStyle.Normal);

        var result = 0f;
        var info   = default(CharacterInfo);
        for (int i = 0; i < text.Length; i++)
        {
            font.GetCharacterInfo(text[i], out info, faceSize);
            result += info.advance;
        }
        return (int)result;
    }

    void Update()
    {
        // The dot timing uses unscaled real time, while the bar below advances by Time.deltaTime,
        // which time scale affects.
        var elapsed = Time.realtimeSinceStartup - _lastUpdateTime;
        if (elapsed > 0.4f)
        {
            _lastUpdateTime = Time.realtimeSinceStartup;

            if (!string.IsNullOrEmpty(_message))
            {
                _txtMessage.text = string.Format(_messageFormats[_dotIndex], _message);
            }
            else
            {
                _txtMessage.text = string.Empty;
            }

            _dotIndex = (_dotIndex + 1) % _messageFormats.Length;
        }

        // Progress only moves upward toward the target. At speed 0.5 and 60 fps it gains about
        // 0.0083 per frame, so going from 0 to 1 takes about two seconds.
        if (_progress < _targetValue)
        {
            _progress = Mathf.Min(_progress + _progressSpeed * Time.deltaTime, _targetValue);
            if (_progress >= 1)
            {
                Debugger.Log("Full");
            }

            RefreshProgressBarSize(_progress);
        }
    }

    private void RefreshProgressBarSize(float t)
    {
        var size   = _rtfProgressMask.sizeDelta;
        // A t of 0 keeps the full mask width and 1 collapses it; for a width of 400, t 0.25 gives
        // 300.
        size.x     = Mathf.Lerp(_progressMaskWidth, 0, t);
        _rtfProgressMask.sizeDelta = size;
    }

    public void UpdateProgress(int percent)
    {
        _targetValue = Mathf.Min(percent / 100f, 1f);
    }

    /// <summary>
    /// Clears progress without redrawing or changing the target, so the bar redraws only once
    /// Update finds progress below the target.
    /// </summary>
    public void Reset()
    {
        _progress = 0;
    }

    /// <summary>
    /// Toggles the message and the background only, not the mask or the bar.
    /// </summary>
    public void SetIsShowLoading(bool value)
    {
        _txtMessage.gameObject.SetActive(value);
        _rtfProgressBg.gameObject.SetActive(value);

    }

    /// <summary>
    /// The new text appears at the next dot tick, up to 0.4 seconds later, and a null or empty
    /// message blanks the label.
    /// </summary>
    public void UpdateMessage(string message)
    {
        this.message = message;
    }
}
