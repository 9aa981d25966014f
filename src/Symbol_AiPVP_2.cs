using UnityEngine;

// A symbol of the current AI PVP battle (prefab "Prefabs/symbol_AiPVP_2"); the trick symbol among them is collected instead of eliminated.
public class Symbol_AiPVP_2 : Symbol_AiPVP
{
    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
        {
            if (SymbolState == ESymbolState.IDLE)
            {
                CollectTrickSymbol(true);
            }
            return;
        }
        base.OnPointerDown(eventData);
    }

    // The trick symbol counts for the side that took it and leaves its card.
    public void CollectTrickSymbol(bool byPlayer)
    {
        TrickManagerPVP trickManager = byPlayer ? BattleManager.Instance.trickManagerPVP : BattleManager.Instance.trickManagerPVPOpponent;
        if (trickManager != null)
        {
            trickManager.CollectTrickSymbolNum++;
            trickManager._trickSymbolManager.TrickSymbolDie();
        }
        CardControllerAiPVP_2 cardController = BattleManager.Instance.cardController as CardControllerAiPVP_2;
        if (cardController != null)
        {
            cardController.RemoveTrickSymbol(this);
        }
    }

    // This symbol takes the place of another one, which it copies; the other is gone.
    public void Dump(Symbol_AiPVP_2 newSymbol)
    {
        newSymbol.symbolRealPos = symbolRealPos;
        newSymbol.IsClickable = true;
        newSymbol.gameObject.SetActive(true);
        DestroySymbol(false);
    }
}
