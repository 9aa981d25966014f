using UnityEngine;
using UnityEngine.UI;

// The player's score in a PVE battle.
public class UIScoreBoard : MonoBehaviour
{
    [SerializeField]
    private Text txtScore;

    private void Update()
    {
        if (BattleManager.IsActive)
        {
            txtScore.text = BattleManager.Instance.scoreManager.GetTotalScore().ToString();
        }
    }

    public void SetActiveOrNot(bool isActive)
    {
        gameObject.SetActive(isActive);
    }
}
