using UnityEngine;
using UnityEngine.UI;

// A battle clock: the seconds left of its TimeCountDowner, red in the last seconds when warnings are on.
public class UICountdown : MonoBehaviour
{
    private const float WARNING_TIME = 5f;

    [SerializeField]
    private Text txtTime;
    [SerializeField]
    private Outline outline;

    private TimeCountDowner timeCountDowner;
    private Color numberColor = Color.white;

    public bool IsEnableWarning { get; set; }

    public void SetTimeCountDowner(TimeCountDowner countDowner)
    {
        timeCountDowner = countDowner;
    }

    // The clock stops following the shared battle time (a time bonus gives one side its own time).
    public void SeparateTimer()
    {
        timeCountDowner = null;
    }

    public void SetCDNumberColor(Color fontColor, Color outlineColor)
    {
        numberColor = fontColor;
        outline.effectColor = outlineColor;
    }

    private void Update()
    {
        if (timeCountDowner == null)
        {
            return;
        }
        float leftTime = timeCountDowner.LeftTime;
        txtTime.text = Mathf.CeilToInt(leftTime).ToString();
        txtTime.color = IsEnableWarning && leftTime <= WARNING_TIME ? Color.red : numberColor;
    }
}
