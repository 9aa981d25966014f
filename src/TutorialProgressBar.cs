using UnityEngine;
using UnityEngine.UI;

// The tutorial's progress bar: how many of its parts the player has done, filled over a time.
public class TutorialProgressBar : MonoBehaviour
{
    [SerializeField] private Slider _slider;
    [SerializeField] private Text _txtProgress;

    public void InitBar(int current, int max, float time)
    {
        gameObject.SetActive(true);
        _txtProgress.text = current + "/" + max;
        LeanTween.value(gameObject, _slider.value, (float)current / max, time).setOnUpdate(value => _slider.value = value);
    }
}
