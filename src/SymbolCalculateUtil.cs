/*
 * Groups the symbol components on two cards, the A and B GameObject lists, by symbolID and keeps
 * the groupings in static dictionaries and lists that persist between calls. FindAndSort fills two
 * sets of results: per-ID groups with ascending-by-count position tables for IDs found on A, and
 * the subset of IDs that occur on both cards. The Get accessors only read those tables, so they
 * reflect the last FindAndSort that got past its input checks. A second path, started by GetSymbol
 * and GetSymbolGOList, recounts occurrences through FindAndSortAll on every call and picks symbols
 * from the card lists held by BattleManager's cardController. All state is static, so each call
 * overwrites what the previous one left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Position tables such as AscSort2MatchedSymbolID map 0, 1, 2 and so on to symbol IDs in order of
/// rising count, so position 0 holds the ID with the fewest symbols.
/// </summary>
public class SymbolCalculateUtil
{
    /// <summary>
    /// 全部匹配元素-A&B
    /// </summary>
    public static Dictionary<int, List<Symbol>> AllMatchedSymbolDic = new Dictionary<int, List<Symbol>>();
    /// <summary>
    /// 全部匹配元素-个数统计
    /// </summary>
    public static Dictionary<int, int> MatchedSymbolID2CountDic = new Dictionary<int, int>();
    /// <summary>
    /// 个数升序排列-游标
    /// </summary>
    public static Dictionary<int, int> AscSort2MatchedSymbolID = new Dictionary<int, int>();

    /// <summary>
    /// 每个元素的重复个数-区分A&B
    /// </summary>
    public static Dictionary<int, List<Symbol>> AllSymbolListDic = new Dictionary<int, List<Symbol>>();
    /// <summary>
    /// 升序排列-游标
    /// </summary>
    public static Dictionary<int, int> Asc_Sort2SymbolID = new Dictionary<int, int>();


    /// <summary>
    /// 每个元素的重复个数-区分A&B
    /// </summary>
	public static Dictionary<int, List<Symbol>> SymbolListinCardADic = new Dictionary<int, List<Symbol>>();
    /// <summary>
    /// 升序排列-游标
    /// </summary>
    public static Dictionary<int, int> Asc_Sort2SymbolIDinCardA = new Dictionary<int, int>();
    /// <summary>
    /// 升序排列-结果
    /// </summary>
    public static List<Symbol> Asc_SymbolListInCardA = new List<Symbol>();

    /// <summary>
    /// 全部元素频率排序
    /// </summary>
    private static List<SymbolDuplicateAvator> _allSymbolDuplicateList = new List<SymbolDuplicateAvator>();
    /// <summary>
    /// A中的元素
    /// </summary>
    private static List<SymbolDuplicateAvator> _inCardASymbolDuplicateList = new List<SymbolDuplicateAvator>();
    /// <summary>
    /// B卡的元素
    /// </summary>
    private static List<SymbolDuplicateAvator> _inCardBSymbolDuplicateList = new List<SymbolDuplicateAvator>();
    /// <summary>
    /// 匹配元素
    /// </summary>
    private static List<int> _MatchSymbolIDList = new List<int>();
    /// <summary>
    /// 全部
    /// </summary>
    private static List<GameObject> _allSymbolList = new List<GameObject>();


    /// <summary>
    /// For every ID present on both cards, builds a list of its B symbols followed by its A
    /// symbols, records that list's length and ranks the IDs by it. Example: A [3,3,5] and B
    /// [3,5,5,5] give 3 → 3 symbols and 5 → 4 symbols, so AscSort2MatchedSymbolID becomes {0:3,
    /// 1:5}. Returns true when at least one ID is shared.
    /// </summary>
    public static bool FindAndSortAllMatchedSymbol(List<GameObject> symbolListA, List<GameObject> symbolListB)
    {
        // Null or empty input returns before anything is cleared, so the previous results stay in
        // place.
        if (symbolListA == null || symbolListB == null)
        {
            return false;
        }
        if (symbolListA.Count == 0 || symbolListB.Count == 0)
        {
            return false;
        }
        //结果
        bool isHaveMatch = false;
        //找出一个匹配项
        bool isFoundinSymbolB = false;

        // Each stored list is emptied before the dictionary is cleared, so a caller still holding
        // one of them sees it become empty.
        foreach (var keyValuePair in AllMatchedSymbolDic)
        {
            keyValuePair.Value.Clear();
        }
        AllMatchedSymbolDic.Clear();
        MatchedSymbolID2CountDic.Clear();
        // The position table must be empty here because the single-dictionary SortDic_Asc only
        // adds to it, and a leftover key would make Add throw.
        AscSort2MatchedSymbolID.Clear();

        foreach (var symbolGOA in symbolListA)
        {
            isFoundinSymbolB = false;
            Symbol Asymbol = symbolGOA.GetComponent<Symbol>();
            List<Symbol> SymbolCountList = new List<Symbol>();
            // IDs already recorded are skipped, so each shared ID is collected once. An A ID with
            // no B match is never recorded, so every further occurrence of it scans B again with
            // the same empty result.
            if (!AllMatchedSymbolDic.ContainsKey(Asymbol.symbolID))
            {
                foreach (var symbolGOB in symbolListB)
                {
                	Symbol Bsymbol = symbolGOB.GetComponent<Symbol>();
                    if (Asymbol.symbolID == Bsymbol.symbolID)
                    {
                    	isFoundinSymbolB = true;
                        SymbolCountList.Add(Bsymbol);
                    }
                }
                //A中取同符号
                if (isFoundinSymbolB)
                {
                    foreach (var symbolGOAofInA in symbolListA)
                    {
                    	Symbol Aofinsymbol = symbolGOAofInA.GetComponent<Symbol>();
                        // Asymbol itself is added on the first pass of this loop and then the
                        // other A symbols with its ID; Contains stops Asymbol being added twice
                        // when the loop reaches it.
                        if (!SymbolCountList.Contains(Asymbol))
                        {
                        	SymbolCountList.Add(Asymbol);
                        }
                        if (Asymbol.symbolID == Aofinsymbol.symbolID && !SymbolCountList.Contains(Aofinsymbol))
                        {
                            SymbolCountList.Add(Aofinsymbol);
                        }
                    }
                }
                // The list is non-empty only when B had a match, because A symbols are added only
                // in that case.
                if (SymbolCountList.Count != 0)
                {
                	isHaveMatch = true;
                    AllMatchedSymbolDic.Add(Asymbol.symbolID, SymbolCountList);
                    MatchedSymbolID2CountDic.Add(Asymbol.symbolID, SymbolCountList.Count);
                }
            }
        }
        if (isHaveMatch)
        {
            // When nothing matched, the position table stays empty from the clear above.
            SortDic_Asc(MatchedSymbolID2CountDic);
        }
        return isHaveMatch;
    }

    /// <summary>
    /// Groups every ID present on card A. AllSymbolListDic holds its A symbols followed by its B
    /// symbols, and SymbolListinCardADic holds the A symbols alone; IDs found only on B get no
    /// entry. The IDs are then ranked by combined count, and card A's symbols are flattened into
    /// Asc_SymbolListInCardA in that order. Example: A [3,3,5] and B [3,5,5,5,7] give 3 → 3 symbols
    /// and 5 → 4, so Asc_Sort2SymbolID is {0:3, 1:5} and the flat list is A's two 3s, then A's 5.
    /// Returns true whenever both inputs are non-empty.
    /// </summary>
    public static bool FindAndSortAllSymbolList(List<GameObject> symbolListA, List<GameObject> symbolListB)
    {
        if (symbolListA == null || symbolListB == null)
        {
            return false;
        }
        if (symbolListA.Count == 0 || symbolListB.Count == 0)
        {
            return false;
        }
        foreach (var keyValuePair in AllSymbolListDic)
        {
            keyValuePair.Value.Clear();
        }
        AllSymbolListDic.Clear();
        SymbolListinCardADic.Clear();
        Asc_SymbolListInCardA.Clear();

        foreach (var symbolGO in symbolListA)
        {
            //总
            List<Symbol> symbollistcal = new List<Symbol>();
            //A
            List<Symbol> symbollistcalinA = new List<Symbol>();

            int symbolid = symbolGO.GetComponent<Symbol>().symbolID;
            // Repeated IDs in A are skipped, so each ID gets one pass over both lists.
            if (!AllSymbolListDic.ContainsKey(symbolid))
            {
                symbollistcal.Clear();
                symbollistcalinA.Clear();
                foreach (var go in symbolListA)
                {
                    if (symbolid == go.GetComponent<Symbol>().symbolID)
                    {
                        symbollistcal.Add(go.GetComponent<Symbol>());
                        symbollistcalinA.Add(go.GetComponent<Symbol>());
                    }
                }
                foreach (var go in symbolListB)
                {
                    if (symbolid == go.GetComponent<Symbol>().symbolID)
                    {
                        symbollistcal.Add(go.GetComponent<Symbol>());
                    }
                }
                AllSymbolListDic.Add(symbolid, symbollistcal);
                // This check is true at this point because the two dictionaries are cleared and
                // filled together.
                if (!SymbolListinCardADic.ContainsKey(symbolid))
                {
                	SymbolListinCardADic.Add(symbolid, symbollistcalinA);
                }
            }
        }
        // Both rankings sort by the combined A+B count. The card-A table keeps only IDs keyed in
        // SymbolListinCardADic, which here is every ID, so it also ranks by combined count rather
        // than by A's own count.
        SortDic_Asc(AllSymbolListDic, Asc_Sort2SymbolID);
        SortDic_Asc(AllSymbolListDic, Asc_Sort2SymbolIDinCardA,true);

        // Reads positions in the order they were added, 0 upward. For each ID it appends every A
        // symbol with that ID, keeping A's original order within the ID.
        foreach (var item in Asc_Sort2SymbolIDinCardA)
        {
            List<GameObject> SortedSymbolListbyCount_Asc =
                symbolListA.FindAll((GameObject s) => { return s.GetComponent<Symbol>().symbolID == item.Value; });
            foreach (var go in SortedSymbolListbyCount_Asc)
            {
                Asc_SymbolListInCardA.Add(go.GetComponent<Symbol>());
            }
        }
        return true;
    }
    
    /// <summary>
    /// Sorts by count ascending. List.Sort is not stable, so IDs with equal counts may land in
    /// either order. Results are appended to AscSort2MatchedSymbolID without clearing it, so the
    /// caller must clear it first.
    /// </summary>
    private static void SortDic_Asc(Dictionary<int, int> dic)
    {
        List<KeyValuePair<int, int>> lstAll = new List<KeyValuePair<int, int>>(dic);
        lstAll.Sort((s1, s2) => s1.Value.CompareTo(s2.Value));
        for (int i = 0; i < lstAll.Count; i++)
        {
            AscSort2MatchedSymbolID.Add(i, lstAll[i].Key);
        }
    }
    /// <summary>
    /// Ranks by list length. With isCardA, positions are numbered through index so they stay
    /// consecutive when an ID is skipped.
    /// </summary>
    private static void SortDic_Asc(Dictionary<int, List<Symbol>> dic, Dictionary<int, int> Sort2SymbolIDDic,bool isCardA = false)
    {
        List<KeyValuePair<int, List<Symbol>>> lstAll = new List<KeyValuePair<int, List<Symbol>>>(dic);
        lstAll.Sort((s1, s2) => s1.Value.Count.CompareTo(s2.Value.Count));
        Sort2SymbolIDDic.Clear();
        int index = 0;
        for (int i = 0; i < lstAll.Count; i++)
        {
            if (isCardA)
            {
                if (SymbolListinCardADic.ContainsKey(lstAll[i].Key))
                {
                	Sort2SymbolIDDic.Add(index, lstAll[i].Key);
                    index++;
                }
            }
            else
            {
                Sort2SymbolIDDic.Add(i, lstAll[i].Key);
            }
        }
    }

    /// <summary>
    /// 获取按个数升序排列的匹配元素字典 
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, int> GetAscMatchedSymbolID()
    {
        // Returns the static table itself, not a copy; it holds data only after FindAndSort or
        // FindAndSortAllMatchedSymbol has run with non-empty cards.
        return SymbolCalculateUtil.AscSort2MatchedSymbolID;
    }
    /// <summary>
    /// 获取按个数升序排列的完整字典 游标
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, int> GetAscSymbolCountDic()
    {
    	return SymbolCalculateUtil.Asc_Sort2SymbolID;
    }
    /// <summary>
    /// 获取按个数升序排列的完整字典 游标
    /// </summary>
    /// <returns></returns>
    public static Dictionary<int, int> GetAscSymbolCountDicInCardA()
    {
        return SymbolCalculateUtil.Asc_Sort2SymbolIDinCardA;
    }

    /// <summary>
    /// Runs both passes over the cardController lists. The returned value comes from the matched
    /// pass alone, so true means at least one ID occurs on both cards, while the per-ID tables are
    /// filled whenever both lists are non-empty.
    /// </summary>
    public static bool FindAndSort()
    {
        var cardController = BattleManager.Instance.cardController;
        bool _FindSuccess = FindAndSortAllSymbolList(cardController.symbolListA, cardController.symbolListB);
        _FindSuccess = FindAndSortAllMatchedSymbol(cardController.symbolListA, cardController.symbolListB);
        return _FindSuccess;
    }

    /// <summary>
    /// Returns the shared list itself; changing it changes what GetAscSymbolListNotMatchInCardA
    /// reads later.
    /// </summary>
    public static List<Symbol> GetAscSymbolListInCardA()
    {
        return Asc_SymbolListInCardA;
    }
    /// <summary>
    /// 获取不是组合的符号列表
    /// </summary>
    /// <returns></returns>
    public static List<Symbol> GetAscSymbolListNotMatchInCardA()
    {
        // Works on a copy and keeps symbols whose ID is absent from the matched table, meaning
        // card-A IDs with no occurrence on B, still in ascending order. Example: A [3,3,5,8] and B
        // [3,5] yield A's 8 only. FindAndSort must run first so that both tables describe the same
        // cards.
        List<Symbol> list = new List<Symbol>();
        list.AddRange(Asc_SymbolListInCardA);
        list = list.FindAll((s => { return !AscSort2MatchedSymbolID.ContainsValue(s.symbolID); }));
        return list;
    }


    /// <summary>
    /// Rebuilds the frequency lists for A, for B and for both cards together. It then collects into
    /// _MatchSymbolIDList each ID of A that B also holds, in A's descending-frequency order. Each
    /// entry of A's list has a distinct ID, so no ID is added twice. Example: A [3,3,5] and B
    /// [5,5,7] give the combined order 5, 3, 7 and the matches [5].
    /// </summary>
    private static void FindAndSortAll()
    {
        _allSymbolList.Clear();
        _MatchSymbolIDList.Clear();
        _allSymbolList.AddRange(BattleManager.Instance.cardController.symbolListA);
        _allSymbolList.AddRange(BattleManager.Instance.cardController.symbolListB);
        _inCardASymbolDuplicateList = SortSymbolByDuplicatePercent(BattleManager.Instance.cardController.symbolListA);
        _inCardBSymbolDuplicateList = SortSymbolByDuplicatePercent(BattleManager.Instance.cardController.symbolListB);
        _allSymbolDuplicateList = SortSymbolByDuplicatePercent(_allSymbolList);
        foreach (var SIA in _inCardASymbolDuplicateList)
        {
            int MatchSymbolType = SIA.symbolType;
            foreach (var SIB in _inCardBSymbolDuplicateList)
            {
                if (MatchSymbolType == SIB.symbolType)
                {
                    _MatchSymbolIDList.Add(MatchSymbolType);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts occurrences per symbolID into SymbolDuplicateAvator entries, with the ID stored as
    /// symbolType. The first occurrence creates an entry without setting duplicateNum and each
    /// later one adds one, so entries compare by how often their ID occurs. The list is sorted with
    /// the highest duplicateNum first, and ties come out in no set order.
    /// </summary>
    private static List<SymbolDuplicateAvator> SortSymbolByDuplicatePercent(List<GameObject> symbolList)
    {
        List<SymbolDuplicateAvator> duplicateNumList = new List<SymbolDuplicateAvator>();
        foreach (var symbolGO in symbolList)
        {
            Symbol symbol = symbolGO.GetComponent<Symbol>();
            SymbolDuplicateAvator normalSymbol = null;
            foreach (var item in duplicateNumList)
            {
                if (item.symbolType == symbol.symbolID)
                {
                    normalSymbol = item;
                    break;
                }
            }
            if (normalSymbol != null)
            {
                normalSymbol.duplicateNum += 1;
            }
            else
            {
                SymbolDuplicateAvator duplicateSymbol = new SymbolDuplicateAvator();
                duplicateSymbol.symbolType = symbol.symbolID;
                duplicateNumList.Add(duplicateSymbol);
            }
        }
        duplicateNumList.Sort((a, b) => b.duplicateNum.CompareTo(a.duplicateNum));
        return duplicateNumList;

    }

    /// <summary>
    /// Returns the first symbol in the chosen card's list with the given ID, or null if no symbol
    /// there has it.
    /// </summary>
    private static Symbol GetSymbolFromCard(bool isFromA, int symbolID)
    {
        List<GameObject> symbolGO =
            isFromA ? BattleManager.Instance.cardController.symbolListA : BattleManager.Instance.cardController.symbolListB;
        Symbol getsymbol = null;
        foreach (var item in symbolGO)
        {
            Symbol s = item.GetComponent<Symbol>();
            if (s.symbolID == symbolID)
            {
                getsymbol = s;
                break;
            }
        }
        return getsymbol;
    }

    /// <summary>
    /// Collects, for each entry in the given order, every GameObject on the chosen card with that
    /// ID, so the result is grouped by ID in the entries' order. FindAll runs at once, so the
    /// lambda reads the current i.
    /// </summary>
    private static List<GameObject> GetSymbolsFromCard(bool isFromA, List<SymbolDuplicateAvator> avators)
    {
        List<GameObject> symbols =
                isFromA ? BattleManager.Instance.cardController.symbolListA : BattleManager.Instance.cardController.symbolListB;
        List<GameObject> getsymbols = new List<GameObject>();
        for (int i = 0; i < avators.Count; i++)
        {
            getsymbols.AddRange(symbols.FindAll((s => { return s.GetComponent<Symbol>().symbolID == avators[i].symbolType; })));
        }
        return getsymbols;
    }

    /// <summary>
    /// Recounts, then picks one ID from the combined frequency list: isMost takes the first
    /// qualifying entry, the most frequent, and otherwise the last, the least frequent. isMatch
    /// restricts the choice to IDs on both cards; without it, isFromA chooses IDs present on A or
    /// on B. The symbol is then taken from card A or B according to isFromA. Example with A [3,3,5]
    /// and B [5,5,7]: the defaults give A's 5, and isMost false with isMatch false gives A's first
    /// 3.
    /// </summary>
    public static Symbol GetSymbol(bool isMost = true, bool isFromA = true, bool isMatch = true)
    {
        FindAndSortAll();
        SymbolDuplicateAvator symbol;
        if (isMost)
        {
            //在两张中匹配
            if (isMatch)
            {
                int index = _allSymbolDuplicateList.FindIndex((s => { return _MatchSymbolIDList.Contains(s.symbolType); }));
                // When no entry qualifies, FindIndex and FindLastIndex return -1 and the indexer
                // throws ArgumentOutOfRangeException. The same holds for every branch below.
                symbol = _allSymbolDuplicateList[index];
            }
            //不匹配A
            else if (isFromA)
            {
                int index = _allSymbolDuplicateList.FindIndex((s => {
                    bool hasAvator = false;
                    foreach (var item in _inCardASymbolDuplicateList)
                    {
                        if (item.symbolType == s.symbolType)
                        {
                            hasAvator = true;
                        }
                    }
                    return hasAvator;
                }));
                symbol = _allSymbolDuplicateList[index];
            }
            //不匹配B
            else
            {
                int index = _allSymbolDuplicateList.FindIndex((s => {
                    bool hasAvator = false;
                    foreach (var item in _inCardBSymbolDuplicateList)
                    {
                        if (item.symbolType == s.symbolType)
                        {
                            hasAvator = true;
                        }
                    }
                    return hasAvator;
                }));
                symbol = _allSymbolDuplicateList[index];
            }
        }
        else
        {
            //在两张中匹配
            if (isMatch)
            {
                int index = _allSymbolDuplicateList.FindLastIndex((s => { return _MatchSymbolIDList.Contains(s.symbolType); }));
                symbol = _allSymbolDuplicateList[index];
            }
            //不匹配A
            else if (isFromA)
            {
                int index = _allSymbolDuplicateList.FindLastIndex((s => {
                    bool hasAvator = false;
                    foreach (var item in _inCardASymbolDuplicateList)
                    {
                        if (item.symbolType == s.symbolType)
                        {
                            hasAvator = true;
                        }
                    }
                    return hasAvator;
                }));
                symbol = _allSymbolDuplicateList[index];
            }
            //不匹配B
            else
            {
                int index = _allSymbolDuplicateList.FindLastIndex((s => {
                    bool hasAvator = false;
                    foreach (var item in _inCardBSymbolDuplicateList)
                    {
                        if (item.symbolType == s.symbolType)
                        {
                            hasAvator = true;
                        }
                    }
                    return hasAvator;
                }));
                symbol = _allSymbolDuplicateList[index];
            }
        }
        // With isMatch set, the ID exists on both cards, so either card yields a symbol.
        return GetSymbolFromCard(isFromA, symbol.symbolType);
    }

    /// <summary>
    /// Selects candidate IDs the same way as GetSymbol but keeps all of them, puts the least
    /// frequent first and returns every GameObject of those IDs from the chosen card. An empty
    /// candidate set gives an empty list rather than an exception. Example with A [3,3,5] and B
    /// [5,5,7]: isMatch false and isFromA false yield B's 7, then B's two 5s.
    /// </summary>
    public static List<GameObject> GetSymbolGOList(bool isFromA = true, bool isMatch = true)
    {
        FindAndSortAll();
        List<SymbolDuplicateAvator> avatorlist = new List<SymbolDuplicateAvator>();
        if (isMatch)
        {
            avatorlist = _allSymbolDuplicateList.FindAll((s => { return _MatchSymbolIDList.Contains(s.symbolType); }));

        }
        else if (isFromA)
        {
            avatorlist = _allSymbolDuplicateList.FindAll((s => {
                bool hasAvator = false;
                foreach (var item in _inCardASymbolDuplicateList)
                {
                    if (item.symbolType == s.symbolType)
                    {
                        hasAvator = true;
                    }
                }
                return hasAvator;
            }));

        }
        else
        {
            avatorlist = _allSymbolDuplicateList.FindAll((s => {
                bool hasAvator = false;
                foreach (var item in _inCardBSymbolDuplicateList)
                {
                    if (item.symbolType == s.symbolType)
                    {
                        hasAvator = true;
                    }
                }
                return hasAvator;
            }));
        }
        // Sorting ascending reverses the combined list's descending order, so the least frequent
        // IDs come first.
        avatorlist.Sort((a, b) => a.duplicateNum.CompareTo(b.duplicateNum));
        return GetSymbolsFromCard(isFromA, avatorlist);
    }
}
