using UnityEngine;
using UnityEngine.UI;

// The score board's line for the last combo: its size and what it scored.
public class UISymbolComboScoreGroup : MonoBehaviour
{
    [SerializeField]
    private Text txtComboScore;

    public void ShowComboScore(int symbolNum, int score)
    {
        txtComboScore.text = symbolNum > 1 ? string.Format("x{0} +{1}", symbolNum, score) : "+" + score;
    }

    public void ResetAllUISymbolComboScores()
    {
        txtComboScore.text = string.Empty;
    }
}
