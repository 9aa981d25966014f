using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The last push (last hurrah) at a battle's end: each refresh left eliminates a match by itself; after the last one the push is over.
public class AutoEliminateCalculator
{
    private static AutoEliminateCalculator instance;

    public static AutoEliminateCalculator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AutoEliminateCalculator();
            }
            return instance;
        }
    }

    private bool isLastElimination;

    public void AutoEliminateSymbol(bool isLast)
    {
        CardController cardController = BattleManager.Instance.cardController;
        Symbol target = FindMatch(cardController.symbolListA, cardController.symbolListB);
        isLastElimination = isLast;
        if (isLast)
        {
            cardController.onEliminateSymbolsComplete += OnLastEliminationComplete;
        }
        if (target == null || !cardController.TryToEliminateSymbol(target))
        {
            cardController.onEliminateSymbolsComplete -= OnLastEliminationComplete;
            BattleManager.Instance.IsInHurrah = false;
        }
    }

    private void OnLastEliminationComplete()
    {
        BattleManager.Instance.cardController.onEliminateSymbolsComplete -= OnLastEliminationComplete;
        if (isLastElimination)
        {
            BattleManager.Instance.IsInHurrah = false;
        }
    }

    public void AutoEliminateSymbolInClassicMode(bool isLast)
    {
        BattleManager.Instance.StartCoroutine(ClassicLastPush(isLast));
    }

    // In classic mode the push itself takes each match in turn while refreshes are left.
    private IEnumerator ClassicLastPush(bool isLast)
    {
        CardControllerClassic cardControllerClassic = BattleManager.Instance.cardControllerClassic;
        UIRefreshCardButton refreshButton = UIManagerForBattle.Instance.uiGamePlayControl.uiRefreshCardBut;
        while (true)
        {
            while (!cardControllerClassic.cardStateController.IsIdle)
            {
                yield return null;
            }
            List<GameObject> topSymbols = cardControllerClassic.cardList[0].GetComponent<Card>().symbolList;
            Symbol target = FindMatch(topSymbols, cardControllerClassic.cardList[1].GetComponent<Card>().symbolList);
            if (target == null || !cardControllerClassic.TryToMatchSymbol(target) || isLast)
            {
                break;
            }
            yield return new WaitForSeconds(0.3f);
            isLast = refreshButton.GetRefreshTimes() == 0;
            refreshButton.ReduceRefreshTimes();
        }
        while (!cardControllerClassic.cardStateController.IsIdle)
        {
            yield return null;
        }
        BattleManager.Instance.IsInHurrah = false;
    }

    // A symbol of the second list whose id the first list holds, the one with the most copies.
    private static Symbol FindMatch(List<GameObject> symbolListA, List<GameObject> symbolListB)
    {
        if (!SymbolCalculateUtil.FindAndSortAllMatchedSymbol(symbolListA, symbolListB))
        {
            return null;
        }
        Dictionary<int, int> ascMatched = SymbolCalculateUtil.GetAscMatchedSymbolID();
        int symbolID = ascMatched[ascMatched.Count - 1];
        foreach (GameObject go in symbolListB)
        {
            Symbol symbol = go.GetComponent<Symbol>();
            if (symbol.symbolID == symbolID)
            {
                return symbol;
            }
        }
        return null;
    }
}
