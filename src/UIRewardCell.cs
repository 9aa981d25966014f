using UnityEngine;
using UnityEngine.UI;

// A reward's icon and count in a rewards list.
public class UIRewardCell : MonoBehaviour
{
    // The screen the cell is shown on.
    public enum ERewardScreen
    {
        NA,
        SceneDailySolo,
    }

    [SerializeField]
    private Image _imgReward;

    [SerializeField]
    private Text _txtNum;

    public Image ImgReward
    {
        get { return _imgReward; }
    }

    public void SetData(ItemInfo info, ERewardScreen screen = ERewardScreen.NA)
    {
        _imgReward.sprite = MonoSingleton<DailyMissonController>.instance.GetIcon(info);
        _txtNum.text = string.Format("{0:n0}", info.count);
    }
}
