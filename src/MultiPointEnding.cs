using System.Collections.Generic;
using UnityEngine;

// The end of a battle's combos ("multi point"): the symbols left on the cards are marked out of time
// (the last push may still eliminate them) and the hints go out.
public class MultiPointEnding : MonoBehaviour
{
    public virtual void FinishMultiPoint()
    {
        CardController cardController = BattleManager.Instance.cardController;
        if (cardController != null)
        {
            cardController.DestroyHintVFX();
            foreach (GameObject card in cardController.cardList)
            {
                SetTimesUp(card.GetComponent<Card>().symbolList);
            }
        }
        CardControllerClassic cardControllerClassic = BattleManager.Instance.cardControllerClassic;
        if (cardControllerClassic != null)
        {
            cardControllerClassic.DestroyHintVFX();
        }
    }

    protected static void SetTimesUp(List<GameObject> symbolList)
    {
        foreach (GameObject go in symbolList)
        {
            Symbol symbol = go.GetComponent<Symbol>();
            if (symbol.SymbolState == Symbol.ESymbolState.IDLE || symbol.SymbolState == Symbol.ESymbolState.WRONGCLICKED)
            {
                symbol.SymbolState = Symbol.ESymbolState.TIMESUP;
            }
        }
    }
}
