using UnityEngine;
using UnityEngine.UI;

// The star box when enough stars are gathered: it can be opened.
public class UIControlOpenState : MonoBehaviour
{
    [SerializeField] private Text _txtBoxName;
    [SerializeField] private Image _imgBox;

    public void SetBox(string boxName, Sprite boxSprite)
    {
        _txtBoxName.text = LocalizationManager.Get(boxName);
        _imgBox.sprite = boxSprite;
    }
}
