using UnityEngine;
using UnityEngine.UI;

// The star box while stars are still being collected: the box and the stars gathered toward its cost.
public class UIControlNormalState : MonoBehaviour
{
    [SerializeField] private Text _txtBoxName;
    [SerializeField] private Image _imgBox;
    [SerializeField] private Text _txtStarProcess;
    [SerializeField] private Image _imgStarProcess;

    public void SetBox(string boxName, Sprite boxSprite)
    {
        _txtBoxName.text = LocalizationManager.Get(boxName);
        _imgBox.sprite = boxSprite;
    }

    public void SetStartProcess(int starNum, int cost)
    {
        _txtStarProcess.text = string.Format("{0}/{1}", starNum, cost);
        _imgStarProcess.fillAmount = cost == 0 ? 1f : Mathf.Clamp01((float)starNum / cost);
    }
}
