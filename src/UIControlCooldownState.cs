using UnityEngine;
using UnityEngine.UI;

// The star box cooling down: the time left counts down, then OnCooldownComplete is raised once.
public class UIControlCooldownState : MonoBehaviour
{
    [SerializeField] private Text _txtBoxName;
    [SerializeField] private Image _imgBox;
    [SerializeField] private Text _txtCooldown;

    public float _cooldown;

    public event Callback OnCooldownComplete;

    public void SetBox(string boxName, Sprite boxSprite)
    {
        _txtBoxName.text = LocalizationManager.Get(boxName);
        _imgBox.sprite = boxSprite;
    }

    public void UpdateCooling()
    {
        _cooldown -= Time.deltaTime;
        int seconds = Mathf.Max(0, Mathf.CeilToInt(_cooldown));
        _txtCooldown.text = string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
        if (_cooldown <= 0f && OnCooldownComplete != null)
        {
            Callback complete = OnCooldownComplete;
            OnCooldownComplete = null;
            complete();
        }
    }
}
