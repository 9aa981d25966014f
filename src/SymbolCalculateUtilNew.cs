using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//picks and orders a card's symbols for the skills that change them, by how often each symbol's id is on the card
public class SymbolCalculateUtilNew
{
    private static readonly SymbolCalculateUtilNew instance = new SymbolCalculateUtilNew();
    public static SymbolCalculateUtilNew Instance { get { return instance; } }

    //the symbols to replace (those matching nothing) first, then the matched ones: the last one's id is the one to add
    public List<GameObject> GetAddComboList(List<GameObject> symbols, int[] matchedIds, ESymbolUtilOrder order)
    {
        List<GameObject> result = Order(symbols, Select(symbols, matchedIds, false), order);
        result.AddRange(Order(symbols, Select(symbols, matchedIds, true), order));
        return result;
    }

    //the symbols that match nothing, to be eaten
    public List<GameObject> GetEaterList(List<GameObject> symbols, int[] matchedIds, ESymbolUtilOrder order)
    {
        return Order(symbols, Select(symbols, matchedIds, false), order);
    }

    //the copied symbols, those that match first
    public List<GameObject> GetMirrorList(List<GameObject> symbols, int[] matchedIds, ESymbolUtilOrder order)
    {
        List<GameObject> result = Order(symbols, Select(symbols, matchedIds, true), order);
        result.AddRange(Order(symbols, Select(symbols, matchedIds, false), order));
        return result;
    }

    public List<GameObject> GetLinkList(List<GameObject> symbols, ESymbolUtilOrder order)
    {
        return Order(symbols, symbols.Where(s => s != null), order);
    }

    private IEnumerable<GameObject> Select(List<GameObject> symbols, int[] matchedIds, bool matched)
    {
        return symbols.Where(s => s != null && matchedIds.Contains(s.GetComponent<Symbol>().symbolID) == matched);
    }

    private List<GameObject> Order(List<GameObject> symbols, IEnumerable<GameObject> selected, ESymbolUtilOrder order)
    {
        System.Func<GameObject, int> count = s => symbols.Count(o => o != null && o.GetComponent<Symbol>().symbolID == s.GetComponent<Symbol>().symbolID);
        return order == ESymbolUtilOrder.ASCENDING ? selected.OrderBy(count).ToList() : selected.OrderByDescending(count).ToList();
    }
}
