/*
 * Weights symbol GameObjects by how often their symbol ID repeats, so that they can be reordered.
 * SymbolCalUtilSets reads each object's Symbol.symbolID and counts its repeats. It then breaks
 * ties between different IDs, can boost IDs listed in a matched array, and wraps each object with
 * its weight in a SymbolCalUtilSet. The wrappers compare only by weight, so the sort methods
 * reorder sortList in place and return the GameObjects in that order.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a symbol GameObject with a weight. Every comparison operator, == and != included, reads
/// only weight, so sets holding different objects but equal weights count as equal.
/// </summary>
public class SymbolCalUtilSet : System.IComparable
{
    public GameObject symbolGO;
    public int weight;

    public SymbolCalUtilSet()
    { }

    public SymbolCalUtilSet(GameObject symbolGO, int weight)
    {
        this.symbolGO = symbolGO;
        this.weight = weight;
    }

    /// <summary>
    /// Returns 1, 0 or -1 by weight. obj must be a non-null SymbolCalUtilSet, because the as-cast
    /// result goes straight into operators that read weight from both sides.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (this > (obj as SymbolCalUtilSet))
            return 1;
        if (this == obj as SymbolCalUtilSet)
            return 0;
        else
            return -1;
    }

    public static bool operator >(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return set1.weight > set2.weight;
    }

    public static bool operator >=(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return set1.weight >= set2.weight;
    }

    public static bool operator <(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return set1.weight < set2.weight;

    }

    public static bool operator <=(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return set1.weight <= set2.weight;
    }

    public static bool operator ==(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return set1.weight == set2.weight;
    }

    public static bool operator !=(SymbolCalUtilSet set1, SymbolCalUtilSet set2)
    {
        return !(set1.weight == set2.weight);
    }
}

public class SymbolCalUtilSets
{
    public List<SymbolCalUtilSet> sortList;

    public SymbolCalUtilSets()
    {
        sortList = new List<SymbolCalUtilSet>();
    }

    /// <summary>
    /// Builds one wrapper per GameObject in input order, taking the weight from the same index of
    /// DuplicateCollect's result.
    /// </summary>
    public SymbolCalUtilSets(List<GameObject> sortList)
    {
        this.sortList = new List<SymbolCalUtilSet>(sortList.Count);

        int[] duplicateCount = DuplicateCollect(sortList);

        for (int i = 0; i < sortList.Count; i++)
        {
            this.sortList.Add(new SymbolCalUtilSet(sortList[i], duplicateCount[i]));
        }
    }

    public SymbolCalUtilSets(List<GameObject> sortList, int[] matched)
    {
        this.sortList = new List<SymbolCalUtilSet>(sortList.Count);

        int[] duplicateCount = DuplicateCollect(sortList, matched);

        for (int i = 0; i < sortList.Count; i++)
        {
            this.sortList.Add(new SymbolCalUtilSet(sortList[i], duplicateCount[i]));
        }
    }

    /// <summary>
    /// Leaves sortList null, so neither sort method can be called afterwards.
    /// </summary>
    public void DestroySymbolCalUtilSets()
    {
        sortList.Clear();
        sortList = null;
    }

	public List<GameObject> SortByDuplicateAscending()
    {
        // Sorts sortList itself. List.Sort is not stable, so objects of equal weight may come out
        // in any order.
        sortList.Sort((SymbolCalUtilSet a, SymbolCalUtilSet b) => {
            return a.CompareTo(b);
        });

        List<GameObject> ls = new List<GameObject>();
        for (int i = 0; i < sortList.Count; i++)
            ls.Add(sortList[i].symbolGO);

        return ls;
    }

    public List<GameObject> SortByDuplicateDescending()
    {
        sortList.Sort((SymbolCalUtilSet a, SymbolCalUtilSet b) => {
            // Negating CompareTo flips the order, putting the heaviest symbols first.
            return -(a.CompareTo(b));
        });

        List<GameObject> ls = new List<GameObject>();
        for (int i = 0; i < sortList.Count; i++)
            ls.Add(sortList[i].symbolGO);

        return ls;
    }

    private int[] DuplicateCollect(List<GameObject> sortList)
    {
        int[] duplicateCount = new int[sortList.Count];
        int[] theSequence = SymbolIDsCollect(sortList);

        //选中
        for (int i = 0; i < theSequence.Length; i++)
        {
            // For each position, counts how many positions share its ID, itself included, so every
            // count is at least 1; IDs [5,3,5,3] give [2,2,2,2].
            for (int j = 0; j < theSequence.Length; j++)
            {
                if (theSequence[i] == theSequence[j])
                    duplicateCount[i]++;
            }
        }

        //重复
        for (int i = 0; i < duplicateCount.Length; i++)
        {
            for (int j = 0; j < duplicateCount.Length; j++)
            {
                // When two different IDs have the same count above 1, the larger ID gets one more.
                // Equal IDs match neither branch and are left alone.
                if (duplicateCount[i] == duplicateCount[j] && duplicateCount[i] > 1)
                {
                    //如果出现比较相等的ID，应该向大的一方增加权重
                    if (theSequence[i] > theSequence[j])
                    {
                        duplicateCount[i]++;
                        // Setting j to -1 restarts the inner scan for the same i, since the raised
                        // count may now tie with an earlier entry. For IDs [5,3,5,3], [2,2,2,2]
                        // ends as [3,2,3,2].
                        j = -1;
                    }
                    else if (theSequence[i] < theSequence[j])
                    {
                        duplicateCount[j]++;
                        j = -1;
                    }
                }
            }
        }

        return duplicateCount;
    }

    private int[] DuplicateCollect(List<GameObject> sortList, int[] matched)
    {
        int[] duplicateCount = new int[sortList.Count];
        int[] theSequence = SymbolIDsCollect(sortList);

        //选中
        for (int i = 0; i < theSequence.Length; i++)
        {
            for (int j = 0; j < theSequence.Length; j++)
            {
                if (theSequence[i] == theSequence[j])
                    duplicateCount[i]++;
            }
        }

        //按最大的计，在重复的基础上增加
        int maxDuplicateCount = duplicateCount[0];
        // maxDuplicateCount was seeded from index 0, so an empty sortList throws before this loop.
        // The loop finds the highest repeat count.
        for (int i = 1; i < duplicateCount.Length; i++)
        {
            if (duplicateCount[i] > maxDuplicateCount)
                maxDuplicateCount = duplicateCount[i];
        }
        for (int i = 0; i < matched.Length; i++)
        {
            for (int j = 0; j < theSequence.Length; j++)
            {
                // Each matched entry adds ten times the highest count to every position holding
                // that ID, once per occurrence in matched. IDs [5,3,5] with counts [2,1,2] and
                // matched [3] become [2,21,2].
                if (matched[i] == theSequence[j])
                    duplicateCount[j] += maxDuplicateCount * 10;
            }
        }

        //重复
        for (int i = 0; i < duplicateCount.Length; i++)
        {
            for (int j = 0; j < duplicateCount.Length; j++)
            {
                if (duplicateCount[i] > 1 && duplicateCount[i] == duplicateCount[j])
                {
                    //如果出现比较相等的ID，应该向大的一方增加权重
                    if (theSequence[i] > theSequence[j])
                    {
                        duplicateCount[i]++;
                        j = -1;
                    }
                    else if (theSequence[i] < theSequence[j])
                    {
                        duplicateCount[j]++;
                        j = -1;
                    }
                }
            }
        }

        return duplicateCount;
            
    }

    /// <summary>
    /// Every GameObject must carry a Symbol component; otherwise GetComponent returns null and
    /// reading symbolID throws.
    /// </summary>
    public int[] SymbolIDsCollect(List<GameObject> sortList)
    {
        int[] theSequence = new int[sortList.Count];
        for (int i = 0; i < sortList.Count; i++)
        {
            theSequence[i] = sortList[i].GetComponent<Symbol>().symbolID;
        }
        return theSequence;
    }
        
}
