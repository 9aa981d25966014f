using UnityEngine;

// The combo ending of a duel: the AI's card is out of time too.
public class MultiPointEnding_PVPDuel : MultiPointEnding
{
    public override void FinishMultiPoint()
    {
        base.FinishMultiPoint();
        CardControllerAiPVP cardController = BattleManager.Instance.cardController as CardControllerAiPVP;
        if (cardController != null && cardController.cardOpponent != null)
        {
            SetTimesUp(cardController.cardOpponent.GetComponent<Card>().symbolList);
        }
    }
}
