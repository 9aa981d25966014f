using UnityEngine;
using UnityEngine.UI;

// A countdown text: shows the time left ("hh:mm:ss", or "1h 2m" when isHour is false) and calls OnCooldownComplete at zero.
public class UIControlCD : MonoBehaviour
{
    [SerializeField]
    private Text _txtCD;

    public event Callback OnCooldownComplete;

    private double _remainingSeconds;
    private bool _isHour;
    private bool _isCooldown;

    public void InitCoolDown(double remainingSeconds, bool isHour = false)
    {
        _remainingSeconds = remainingSeconds;
        _isHour = isHour;
        _isCooldown = remainingSeconds > 0;
        ShowTime();
    }

    void Update()
    {
        if (!_isCooldown)
        {
            return;
        }
        _remainingSeconds -= Time.deltaTime;
        ShowTime();
        if (_remainingSeconds <= 0)
        {
            _isCooldown = false;
            if (OnCooldownComplete != null)
            {
                OnCooldownComplete();
            }
        }
    }

    private void ShowTime()
    {
        _txtCD.text = _isHour ? TimeManager.instance.CooldownNumFormatToTime((int)_remainingSeconds) : TimeManager.instance.CDFormatStr((int)_remainingSeconds);
    }
}
