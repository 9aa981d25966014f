using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The cards of an AI PVP battle: the player's card (cardList[0]), the public card (cardList[1]) and the AI's card (cardOpponent).
// Both sides match against the public card. Each side's eliminated gaps are filled from the public card,
// and the public card is refilled in place so that it shares matchNum ids with each side's card.
public class CardControllerAiPVP_2 : CardControllerAiPVP_1
{
    private const float eliminateInterval = 0.06f;

    protected override void GenerateCard(int cardIndex, Vector3 cardPos, Vector3 cardScale, NormalCardAiPVP anotherReferCard = null)
    {
        GameObject card = Instantiate(cardPrefab) as GameObject;
        card.name = "Card" + cardIndex;
        card.transform.SetParent(cardContainer.transform);
        card.transform.localPosition = cardPos;
        card.transform.localScale = cardScale;
        NormalCardAiPVP_2 normalCard = card.AddComponent<NormalCardAiPVP_2>();
        normalCard.InitCard(battleData, cardIndex);
        List<int> fixedList = cardIndex == 0 ? symbolListForTopCard : symbolListForBottomCard;
        if (fixedList == null || fixedList.Count == 0)
        {
            GenerateSymbols(normalCard, cardIndex, anotherReferCard);
        }
        else if (cardIndex == 0)
        {
            // a layout the tutorial fixed
            normalCard.GenerateCardBySymbolList(fixedList);
            normalCard.InitRandomPool();
            normalCard.SetupSortingOrder("TopCard", "Symbol", "VFX");
            symbolListForTopCard = null;
        }
        else
        {
            normalCard.GenerateCardBySymbolList(fixedList);
            normalCard.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
            symbolListA = cardList[0].GetComponent<Card>().symbolList;
            normalCard.UpdateMatchedSymbol();
            symbolListForBottomCard = null;
        }
        cardList.Add(card);
    }

    protected override GameObject GenerateOpponentCard()
    {
        GameObject cardGO = cardOpponent;
        NormalCardAiPVP_2 card;
        if (cardGO != null)
        {
            card = cardGO.GetComponent<NormalCardAiPVP_2>();
        }
        else
        {
            cardGO = Instantiate(cardPrefab) as GameObject;
            card = cardGO.AddComponent<NormalCardAiPVP_2>();
        }
        cardGO.name = "CardOpponent";
        cardGO.transform.SetParent(cardContainer.transform);
        cardGO.transform.localPosition = battleData.battleUiData.oppoCard_LocPos;
        cardGO.transform.localScale = battleData.battleUiData.oppoCard_LocScale;
        card.InitCard(battleData, 3);
        if (symbolListForAICard != null && symbolListForAICard.Count > 0)
        {
            card.GenerateCardBySymbolList(symbolListForAICard);
            card.SetupSortingOrder("TopCard", "Symbol", "VFX");
            symbolListForAICard = null;
        }
        else
        {
            GenerateOpponentRealSymbols(card);
        }
        return cardGO;
    }

    // The state controllers call these once per elimination: every symbol goes in turn.
    public override void EliminateSymbols()
    {
        StartCoroutine(CoroutineEliminateSymbols());
    }

    private IEnumerator CoroutineEliminateSymbols()
    {
        while (eliminateSymbolList.Count > 0)
        {
            GameObject symbolGO = eliminateSymbolList[0];
            eliminateSymbolList.RemoveAt(0);
            bool isLast = eliminateSymbolList.Count == 0;
            symbolGO.GetComponent<Symbol>().EliminateSymbol(eliminateSymbolNum, true, eliminateSymbolIndex++, isLast, currentComboVFXLevel);
            if (isLast)
            {
                eliminateSymbolIndex = 0;
                isEliminationByDobblePower = false;
                isActiveHelper = false;
                isEater = false;
            }
            else if (!ShouldEliminateAllSameColor)
            {
                yield return new WaitForSeconds(eliminateInterval);
            }
        }
    }

    public override void AiEliminateSymbols()
    {
        StartCoroutine(CoroutineAiEliminateSymbols());
    }

    private IEnumerator CoroutineAiEliminateSymbols()
    {
        int index = 0;
        while (aiEliminateSymbolList.Count > 0)
        {
            Symbol symbol = aiEliminateSymbolList[0];
            aiEliminateSymbolList.RemoveAt(0);
            bool isLast = aiEliminateSymbolList.Count == 0;
            symbol.AiEliminateSymbol(aiEliminateSymbolNum, true, index, isLast);
            BattleManager.Instance.scoreManager.AiScoreUpdate(index);
            index++;
            if (!isLast && !ShouldAiEliminateAllSameColor)
            {
                yield return new WaitForSeconds(aiEliminateDelayTime);
            }
        }
    }

    public override void AiOnEliminateLastSymbolComplete()
    {
        base.AiOnEliminateLastSymbolComplete();
        OnAiEliminateSymbolsCompleteTrigger();
    }

    public override bool CheckAllEliminationCompleted()
    {
        return eliminateSymbolList.Count == 0 && aiEliminateSymbolList.Count == 0;
    }

    // Fills the player's gaps from the public card (called each frame until it is full).
    public override void AddSymbolForTopCard()
    {
        NormalCardAiPVP_2 playerCard = cardList[0].GetComponent<NormalCardAiPVP_2>();
        NormalCardAiPVP_2 publicCard = cardList[1].GetComponent<NormalCardAiPVP_2>();
        MoveFromPublicCard(publicCard, playerCard, 0, publicCard.preferMoveSymbolList, publicCard.candidateMovingSymbols);
        publicCard.MoveSymbolToAnotherCard(playerCard);
        while (playerCard.symbolList.Count < playerCard.symbolMaxNum && playerCard.eliminatePosList.Count > 0)
        {
            playerCard.AiGenerateSymbolsByEliminatePosList();
        }
        playerCard.eliminatePosList.Clear();
    }

    // Fills the AI's gaps from the public card (called each frame until it is full).
    public override void AiMoveSymbolForOpponentCard()
    {
        NormalCardAiPVP_2 aiCard = cardOpponent.GetComponent<NormalCardAiPVP_2>();
        NormalCardAiPVP_2 publicCard = cardList[1].GetComponent<NormalCardAiPVP_2>();
        MoveFromPublicCard(publicCard, aiCard, 3, publicCard.aiPreferMoveSymbolList, publicCard.aiCandidateMovingSymbols);
        publicCard.AiMoveSymbolToOpponentCard(aiCard);
        while (aiCard.symbolList.Count < aiCard.symbolMaxNum && aiCard.eliminatePosList.Count > 0)
        {
            aiCard.AiGenerateSymbolsByEliminatePosList();
        }
        aiCard.eliminatePosList.Clear();
    }

    private void MoveFromPublicCard(NormalCardAiPVP_2 publicCard, NormalCardAiPVP_2 card, int cardIndex, List<GameObject> preferList, List<Symbol_AiPVP_2> candidates)
    {
        int need = Mathf.Min(card.symbolMaxNum - card.symbolList.Count, card.eliminatePosList.Count);
        int moved = 0;
        for (int i = 0; i < need; i++)
        {
            GameObject symbolGO;
            if (preferList.Count > 0 && SymbolFreshCalculator.IsMovePreSymbol(battleData.percentRefillForDuplication))
            {
                symbolGO = preferList[0];
            }
            else
            {
                symbolGO = publicCard.GetRandomSymbolFromList(battleData.percentRefillForDuplication, preferList);
            }
            if (symbolGO == null || symbolGO.GetComponent<Symbol>().SymbolState != Symbol.ESymbolState.IDLE)
            {
                break;
            }
            Symbol_AiPVP_2 symbol = symbolGO.GetComponent<Symbol_AiPVP_2>();
            publicCard.symbolMatchedList.Remove(symbol);
            publicCard.preferMoveSymbolList.Remove(symbolGO);
            publicCard.aiSymbolMatchedList.Remove(symbol);
            publicCard.aiPreferMoveSymbolList.Remove(symbolGO);
            publicCard.symbolList.Remove(symbolGO);
            publicCard.eliminatePosList.Add(symbolGO.transform.position);
            card.symbolList.Add(symbolGO);
            symbol.transform.SetParent(card.transform);
            symbol.cardIndex = cardIndex;
            symbol.SetupSortingLayer("Symbol", "VFX");
            symbol.symbolRealPos = card.eliminatePosList[moved];
            symbol.IsClickable = false;
            candidates.Add(symbol);
            moved++;
        }
        if (moved > 0)
        {
            card.cadidateMovingNum.Add(moved);
        }
    }

    // The public card's gaps get new symbols: matches for whichever side lacks them (a match for both at PKChance), the rest new ids.
    public void GenerateNewSymbolForBottomCard()
    {
        NormalCardAiPVP_2 playerCard = cardList[0].GetComponent<NormalCardAiPVP_2>();
        NormalCardAiPVP_2 publicCard = cardList[1].GetComponent<NormalCardAiPVP_2>();
        NormalCardAiPVP_2 aiCard = cardOpponent.GetComponent<NormalCardAiPVP_2>();
        List<int> playerIDs = IDsOf(playerCard.symbolList);
        List<int> aiIDs = IDsOf(aiCard.symbolList);
        List<int> publicIDs = IDsOf(publicCard.symbolList);
        List<int> Xs = playerIDs.FindAll(id => !aiIDs.Contains(id) && !publicIDs.Contains(id));
        List<int> Ys = playerIDs.FindAll(id => aiIDs.Contains(id) && !publicIDs.Contains(id));
        List<int> Zs = aiIDs.FindAll(id => !playerIDs.Contains(id) && !publicIDs.Contains(id));

        if (publicCard.symbolList.Count < publicCard.symbolMaxNum && publicCard.eliminatePosList.Count > 0)
        {
            matchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
            int aiMatchNum = SymbolFreshCalculator.GetMatchNumByPercent(battleData.percentHave2Matchable);
            int a = Mathf.Max(0, matchNum - playerIDs.FindAll(id => publicIDs.Contains(id)).Count);
            int b = Mathf.Max(0, aiMatchNum - aiIDs.FindAll(id => publicIDs.Contains(id)).Count);
            int otherNum = 0;
            float weightPower = BattleConfigs.GetValue<float>("DuplicateWeightPower");
            List<int> newIDList = publicCard.GenerateNewSymbolForBottom(publicCard, weightPower, Xs, Ys, Zs, a, b, ref otherNum);

            // the new ids must not match either side by chance
            List<int> freePool = new List<int>(publicCard.cardRandomPool);
            freePool.RemoveAll(id => playerIDs.Contains(id) || aiIDs.Contains(id) || newIDList.Contains(id));
            for (int i = newIDList.Count - otherNum; i < newIDList.Count; i++)
            {
                if ((playerIDs.Contains(newIDList[i]) || aiIDs.Contains(newIDList[i])) && freePool.Count > 0)
                {
                    int index = Random.Range(0, freePool.Count);
                    newIDList[i] = freePool[index];
                    freePool.RemoveAt(index);
                }
            }
            if (otherNum > 0 && !publicCard.isContainTrickSymbol && IsTrickSymbolCharging())
            {
                newIDList[newIDList.Count - 1] = TrickManagerPVP.TRICK_SYMBOL_ID;
                TrickSymbolManager trickSymbolManager = TrickSymbols();
                trickSymbolManager.TrickSymbolBorn();
                trickSymbolManager.OnTrickSymbolDie = OnTrickSymbolDie;
                publicCard.isContainTrickSymbol = true;
            }
            publicCard.GenerateSymbolsByIDList(newIDList, Xs, Ys, Zs);
        }
        publicCard.eliminatePosList.Clear();
        publicCard.SetupSortingOrder("BottomCard", "UpperSymbol", "UpperVFX");
        publicCard.UpdateMatchedSymbol();
        symbolListA = playerCard.symbolList;
        symbolListB = publicCard.symbolList;
        GetSymbolPosA(symbolListA);
        GetSymbolPosB(symbolListB);
        OnGenerateBottomCompleteEventTrigger();

        AiUpdateInfo aiUpdateInfo = CalculateAiUpdatInfo(aiCard, isAiEliminate, eliminateSymbolNum + aiEliminateSymbolNum);
        ResetAiTimer(aiUpdateInfo);
        isAiEliminate = false;
        once_match_timer = 0;
        MonoSingleton<GlobleStateController>.instance.currentState = GlobleStateController.GameStates.ENABLE_INPUT;
    }

    private static List<int> IDsOf(List<GameObject> symbolList)
    {
        List<int> ids = new List<int>(symbolList.Count);
        foreach (GameObject go in symbolList)
        {
            int id = go.GetComponent<Symbol>().symbolID;
            if (!ids.Contains(id))
            {
                ids.Add(id);
            }
        }
        return ids;
    }

    #region trick symbol

    private TrickSymbolManager TrickSymbols()
    {
        TrickManagerPVP trickManager = BattleManager.Instance.trickManagerPVP;
        return trickManager != null ? trickManager._trickSymbolManager : null;
    }

    private bool IsTrickSymbolCharging()
    {
        TrickSymbolManager trickSymbolManager = TrickSymbols();
        return trickSymbolManager != null && trickSymbolManager.isActiveAndEnabled
            && trickSymbolManager.currentSymbolState == TrickSymbolManager.SymbolState.CHARGING;
    }

    private void OnTrickSymbolDie()
    {
        foreach (GameObject go in cardList[1].GetComponent<NormalCardAiPVP_2>().symbolList)
        {
            if (go.GetComponent<Symbol>().symbolID == TrickManagerPVP.TRICK_SYMBOL_ID)
            {
                RemoveTrickSymbol(go.GetComponent<Symbol_AiPVP_2>());
                return;
            }
        }
    }

    // The trick symbol leaves the public card and a new symbol takes its place.
    public void RemoveTrickSymbol(Symbol_AiPVP_2 trickSymbol)
    {
        NormalCardAiPVP_2 publicCard = cardList[1].GetComponent<NormalCardAiPVP_2>();
        if (!publicCard.symbolList.Remove(trickSymbol.gameObject))
        {
            return;
        }
        publicCard.symbolMatchedList.Remove(trickSymbol);
        publicCard.aiSymbolMatchedList.Remove(trickSymbol);
        publicCard.eliminatePosList.Add(trickSymbol.transform.position);
        publicCard.isContainTrickSymbol = false;
        trickSymbol.DestroySymbol(true);
        if (cardStateController.CheckIdle())
        {
            GenerateNewSymbolForBottomCard();
        }
    }

    #endregion

    #region skills (AI side)

    // The id the AI's skills turn symbols into: the id on both the AI's and the public card with the most copies.
    public int AiChooseTargetSymbolId()
    {
        List<GameObject> aiSymbols = cardOpponent.GetComponent<Card>().symbolList;
        if (!SymbolCalculateUtil.FindAndSortAllMatchedSymbol(aiSymbols, symbolListB))
        {
            return matchIndex;
        }
        Dictionary<int, int> ascMatched = SymbolCalculateUtil.GetAscMatchedSymbolID();
        return ascMatched[ascMatched.Count - 1];
    }

    // The symbols of the AI's card (true) or the public card (false) that do not match, the rarest first.
    public List<Symbol> AiGetSymbolListOrderingByCountAsc(bool topCard)
    {
        List<GameObject> aiSymbols = cardOpponent.GetComponent<Card>().symbolList;
        return OrderByCountAsc(topCard ? aiSymbols : symbolListB, topCard ? symbolListB : aiSymbols);
    }

    #endregion
}
