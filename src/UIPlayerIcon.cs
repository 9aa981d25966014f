using UnityEngine;
using UnityEngine.UI;

// The player's name and level beside the battle's clock.
public class UIPlayerIcon : MonoBehaviour
{
    [SerializeField]
    private Text txtName;
    [SerializeField]
    private Text txtLevel;

    public void InitPlayerInfo()
    {
        txtName.text = UserProfile.current.userInfo.nickname;
        txtLevel.text = UserProfile.current.gameInfo.level.ToString();
    }
}
