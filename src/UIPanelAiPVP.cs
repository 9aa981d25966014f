using UnityEngine;
using UnityEngine.UI;

// The duel panel: both players' names and scores, and the backgrounds of their cards.
public class UIPanelAiPVP : MonoBehaviour
{
    [SerializeField]
    private Text txtMyName;
    [SerializeField]
    private Text txtOpponentName;
    [SerializeField]
    private Text txtMyScore;
    [SerializeField]
    private Text txtOpponentScore;
    [SerializeField]
    private Image imgMyCardBg;
    [SerializeField]
    private Image imgOppoCardBg;

    public int MyScore
    {
        get { return BattleManager.Instance.scoreManager.GetTotalScore(); }
    }

    public int OpponentScore
    {
        get { return BattleManager.Instance.scoreManager.GetAiTotalScore(); }
    }

    public void InitAiPVPPanel()
    {
        txtMyScore.text = "0";
        txtOpponentScore.text = "0";
    }

    public void SetPlayerNames(string myName, string opponentName)
    {
        txtMyName.text = myName;
        txtOpponentName.text = opponentName;
    }

    private void Update()
    {
        if (BattleManager.IsActive)
        {
            txtMyScore.text = MyScore.ToString();
            txtOpponentScore.text = OpponentScore.ToString();
        }
    }

    public void SetMyCardBgColor(Color color)
    {
        imgMyCardBg.color = color;
    }

    public void SetOppoCardBgColor(Color color)
    {
        imgOppoCardBg.color = color;
    }

    public void ChangeMyCardBgSize(Vector3 size)
    {
        imgMyCardBg.transform.localScale = size;
    }

    public void ChangeOppoCardBgSize(Vector3 size)
    {
        imgOppoCardBg.transform.localScale = size;
    }
}
