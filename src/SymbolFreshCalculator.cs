using System.Collections.Generic;
using UnityEngine;

// The odds behind each new card (duplicates, moved symbols, one or two matches) and what a tap can match.
public class SymbolFreshCalculator : MonoSingleton<SymbolFreshCalculator>
{
    private readonly List<SymbolMatchedAvator> matchedSymbolList = new List<SymbolMatchedAvator>();

    public static bool IsDuplicatedTargetSymbol(float percent)
    {
        return Random.Range(0f, 1f) < percent;
    }

    public static bool IsMovePreSymbol(float percent)
    {
        return Random.Range(0f, 1f) < percent;
    }

    public static int GetMatchNumByPercent(float percentHave2Matchable)
    {
        return Random.Range(0f, 1f) < percentHave2Matchable ? 2 : 1;
    }

    public List<SymbolDuplicateAvator> SortSymbolByDuplicatePercent(List<GameObject> symbolList)
    {
        List<int> ids = new List<int>(symbolList.Count);
        foreach (GameObject go in symbolList)
        {
            ids.Add(go.GetComponent<Symbol>().symbolID);
        }
        return SortSymbolByDuplicatePercent(ids);
    }

    // The ids of a list with their counts, the most repeated first.
    public List<SymbolDuplicateAvator> SortSymbolByDuplicatePercent(List<int> symbolIDList)
    {
        List<SymbolDuplicateAvator> result = new List<SymbolDuplicateAvator>();
        foreach (int id in symbolIDList)
        {
            SymbolDuplicateAvator avator = result.Find(a => a.symbolType == id);
            if (avator != null)
            {
                avator.duplicateNum++;
            }
            else
            {
                result.Add(new SymbolDuplicateAvator { symbolType = id });
            }
        }
        result.Sort((a, b) => b.duplicateNum.CompareTo(a.duplicateNum));
        return result;
    }

    public void ClearMatchedSymbolList()
    {
        matchedSymbolList.Clear();
    }

    public List<SymbolMatchedAvator> GetMatchedSymbolList()
    {
        return matchedSymbolList;
    }

    // Whether the tapped symbol matches the other card (by id, or by colour while a colour skill is on),
    // noting every id that both cards hold and how many symbols it would take.
    public bool IsAvailableForMatch(Symbol symbol, List<GameObject> otherCardSymbols, bool isColorMatched, bool isAllColorMatched)
    {
        matchedSymbolList.Clear();
        Card ownCard = symbol.GetComponentInParent<Card>();
        List<GameObject> ownSymbols = ownCard != null ? ownCard.symbolList : new List<GameObject> { symbol.gameObject };
        // a symbol a power marked to go (id -1: eater, active helper) goes without a match
        bool isMatch = symbol.symbolID == -1;
        foreach (GameObject go in otherCardSymbols)
        {
            Symbol other = go.GetComponent<Symbol>();
            if (other.symbolID == symbol.symbolID || ((isColorMatched || isAllColorMatched) && other.SymbolIconColor == symbol.SymbolIconColor))
            {
                isMatch = true;
            }
        }
        foreach (GameObject own in ownSymbols)
        {
            int id = own.GetComponent<Symbol>().symbolID;
            if (matchedSymbolList.Exists(m => m.matchedSymbolID == id))
            {
                continue;
            }
            int ownNum = CountOf(ownSymbols, id);
            int otherNum = CountOf(otherCardSymbols, id);
            if (otherNum > 0)
            {
                matchedSymbolList.Add(new SymbolMatchedAvator { matchedSymbolID = id, matchedNum = ownNum + otherNum });
            }
        }
        return isMatch;
    }

    private static int CountOf(List<GameObject> symbolList, int id)
    {
        int count = 0;
        foreach (GameObject go in symbolList)
        {
            if (go.GetComponent<Symbol>().symbolID == id)
            {
                count++;
            }
        }
        return count;
    }
}
