using System.Collections.Generic;
using UnityEngine;

// A card seen by the AI: a symbols, b kinds, c symbols matching the other card, d the largest kind, e kinds matching.
public class CardDataAvator
{
    public int a;
    public int b;
    public float c;
    public int d;
    public int e;
    public int linkedNum;
    public int colorMostNum;
    public int lastEliminate;

    public int symbolCount
    {
        get { return a; }
    }

    public int symbolCount_Max
    {
        get { return BattleManager.Instance.battleData.upCardSymbolNum; }
    }

    public void Calculate_c_e(List<SymbolDuplicateAvator> sortedList, List<Symbol> matchedList)
    {
        c = 0;
        e = 0;
        foreach (SymbolDuplicateAvator avator in sortedList)
        {
            if (matchedList.Exists(s => s != null && s.symbolID == avator.symbolType))
            {
                c += avator.duplicateNum;
                e++;
            }
        }
        c = Mathf.Max(1f, c);
    }

    public void CalculateLinkedNum(Card card)
    {
        linkedNum = 0;
        foreach (GameObject go in card.symbolList)
        {
            Symbol symbol = go.GetComponent<Symbol>();
            if (symbol != null && symbol.isLinked)
            {
                linkedNum++;
            }
        }
    }

    // The most symbols of one kind on both cards together.
    public void CalculateColorMostNum(Card card, Card other)
    {
        Dictionary<int, int> counts = new Dictionary<int, int>();
        colorMostNum = 0;
        foreach (Card each in new Card[] { card, other })
        {
            foreach (GameObject go in each.symbolList)
            {
                Symbol symbol = go.GetComponent<Symbol>();
                if (symbol == null)
                {
                    continue;
                }
                int n;
                counts.TryGetValue(symbol.symbolID, out n);
                counts[symbol.symbolID] = ++n;
                colorMostNum = Mathf.Max(colorMostNum, n);
            }
        }
    }
}
