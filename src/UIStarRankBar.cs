using UnityEngine;
using UnityEngine.UI;

// The stars the score has reached so far.
public class UIStarRankBar : MonoBehaviour
{
    [SerializeField]
    private Text txtStars;

    private StarRank starRank;

    public void SetStarRank(StarRank rank)
    {
        starRank = rank;
    }

    private void Update()
    {
        if (starRank != null && BattleManager.IsActive)
        {
            txtStars.text = ((int)starRank.GetRankLevel(BattleManager.Instance.scoreManager.GetTotalScore()) + 1).ToString();
        }
    }
}
